/*
 * Data contract for a notification's title, content, PopupPriority and display flags, plus the
 * no-argument callback type passed as onFetched.
 */
namespace GalsaNia.Quatatia.Modules.Notifications
{
    public interface INotificationData
    {
        string Title { get; set; }
        string Content { get; set; }
        PopupPriority Priority { get; set; }
        bool ShowInForeignPark { get; set; }
        bool Minimizeable { get; set; }
    }

    public delegate void NotificationFetchedHandler();
}
