/*
 * Standard notification data with added achievement display data and a named icon constant.
 */
using GalsaNia.Quatatia.Modules.Notifications.Scripts;


namespace GalsaNia.Quatatia.Modules.Notifications
{
    public class MiniTaskFinishedNotificationData : StandardNotificationData
    {
        public const string ICON_ERROR = "b_animals_n";
        public PopupDisplayData AchievementData { get; set; }
    }
}
