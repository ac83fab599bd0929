/*
 * Success popup without cards. After the base handling it requests fresh account settings from
 * UserService, then sets the title, text and icon from the data.
 */
using UnityEngine.UI;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.User;
using Assets.Quatatia.Payment.Notifications;

namespace GalsaNia.Quatatia.Payment.Notifications
{
	public class PaymentSuccessfulNotificationWithoutCards : BackendNotification<PaymentSuccessfulNotificationWithoutCardsData>
    {
		public Text Title;
        public Text Text;
        public Image Image;
		
        protected override void ProcessData(PaymentSuccessfulNotificationWithoutCardsData data)
        {
			base.ProcessData(data);
			//UpdateUserData shows new subscriptions in menu, but doesn't bring information about sufficient _content in notification
			ServiceLocator.Instance.GetService<UserService>().GetAccountSettings();

			Title.text = data.Title;
			Text.text = data.Content;
			// The icon name is turned into a sprite through IconUtils.
			Image.sprite = IconUtils.GetIcon(data.Icon);
        }
    }
}
