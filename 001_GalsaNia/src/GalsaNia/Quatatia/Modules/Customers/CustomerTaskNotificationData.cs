/*
 * Carries the common notification fields plus the customer task slot a popup shows and whether it
 * can be minimized.
 */
using GalsaNia.Quatatia.Modules.Notifications;

namespace GalsaNia.Quatatia.Modules.Customers
{
    public class CustomerTaskNotificationData : INotificationData
    {
        public string Title { get; set; }

        public string Content { get; set; }

        public PopupPriority Priority { get; set; }

        public bool ShowInForeignPark { get; set; }

        public ICustomerTaskSlot CustomerSlot { get; set; }
        public bool Minimizeable { get; set;}
    }
}
