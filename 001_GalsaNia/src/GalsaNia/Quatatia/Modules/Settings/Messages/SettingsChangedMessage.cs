/*
 * Bus message that carries its sender and the settings object it concerns; SettingsWindow
 * subscribes to it in Init.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Settings.Messages
{
	public class SettingsChangedMessage : MessageBase
	{
		public SettingsChangedMessage(object sender, ISettings settings) : base(sender)
		{
			this.Settings = settings;
		}

		public ISettings Settings { get; private set; }
	}
}
