/*
 * Popup that shows a title and holds email and password inputs; SettingsWindow reads both fields
 * when its change button closes it.
 */
using GalsaNia.Quatatia.Modules.Notifications;

using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Settings.Scripts
{
	public class ChangeEmailNotification : AbstractNotification<StandardNotificationData>
	{
		public Text Title;
		public InputField Email;
		public InputField Password;

		protected override void ProcessData(StandardNotificationData data)
		{
			Title.text = data.Title;
		}
	}
}
