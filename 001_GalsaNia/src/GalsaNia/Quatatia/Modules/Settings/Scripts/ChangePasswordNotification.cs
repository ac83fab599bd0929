/*
 * Popup with a title and old and new password inputs; SettingsWindow's change-button callback
 * reads both texts and passes them to ChangePassword.
 */
using GalsaNia.Quatatia.Modules.Notifications;

using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Settings.Scripts
{
	public class ChangePasswordNotification : AbstractNotification<StandardNotificationData>
	{
		public Text Title;
		public InputField OldPassword;
		public InputField NewPassword;

		protected override void ProcessData(StandardNotificationData data)
		{
			Title.text = data.Title;
		}
	}
}
