/*
 * Payload-free bus signal, internal to its assembly, carrying only its sender.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Friends.Messages
{
	internal class CloudsClosedMessage:MessageBase
	{
		public CloudsClosedMessage(object sender):base(sender)
		{

		}
	}
}
