/*
 * Delete-account popup: each time it receives data it sets the title and empties the password
 * input, so no earlier entry carries over.
 */
using GalsaNia.Quatatia.Modules.Notifications;

using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Settings.Scripts
{
	public class DeleteAccountNotification : AbstractNotification<StandardNotificationData>
	{
		public Text Title;
		public InputField Password;

		protected override void ProcessData(StandardNotificationData data)
		{
			this.Title.text = data.Title;

			Password.text = string.Empty;
		}
	}
}
