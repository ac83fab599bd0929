/*
 * Data for the game-settings popup: the usual title, content, priority and display flags, plus the
 * ISettings object whose values the popup shows.
 */
using GalsaNia.Quatatia.Modules.Notifications;

namespace GalsaNia.Quatatia.Modules.Settings.Scripts
{
	public class GameSettingsNotificationData : INotificationData
	{
		#region INotificationData implementation

		public string Title { get; set; }

		public string Content { get; set; }

		public PopupPriority Priority { get; set; }

		public ISettings Settings { get; set; }

		public bool ShowInForeignPark { get; set; }

		public bool Minimizeable { get; set; }

		#endregion
	}
}
