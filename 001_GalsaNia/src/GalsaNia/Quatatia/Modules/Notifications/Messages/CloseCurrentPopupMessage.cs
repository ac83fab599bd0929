/*
 * A bus message with no payload that asks the open popup to close itself.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Notifications.Messages
{
	public class CloseCurrentPopupMessage : MessageBase
	{
		public CloseCurrentPopupMessage(object sender) : base(sender)
		{
			
		}
	}
}
