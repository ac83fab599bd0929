/*
 * Standard notification data plus the entity that DirectSellNotification reads.
 */
namespace GalsaNia.Quatatia.Payment.Scripts
{
    using GalsaNia.Core.Game.Entities;
    using GalsaNia.Quatatia.Modules.Notifications;

    public class DirectSellNotificationData : StandardNotificationData
    {
        public GameEntity Entity { get; set; }
    }
}
