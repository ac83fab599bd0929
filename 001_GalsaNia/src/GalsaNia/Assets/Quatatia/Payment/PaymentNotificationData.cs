/*
 * Plain data for PaymentNotification. A null Rewards list hides the reward row and uses the
 * shorter popup, and a null Icon hides the icon.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Rewards;

namespace GalsaNia.Assets.Quatatia.Payment
{
    public class PaymentNotificationData : INotificationData
    {

        public string Title { get; set; }
        public string Content { get; set; }
        public PopupPriority Priority { get; set; }
        public bool ShowInForeignPark { get; set; }
        public string Icon { get; set; }
        public List<VOReward> Rewards { get; set; }
		public bool Minimizeable { get; set; }

    }
}
