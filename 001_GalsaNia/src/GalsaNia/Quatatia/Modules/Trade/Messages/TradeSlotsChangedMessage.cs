/*
 * Bus message carrying only its sender; its type is the whole signal.
 */
using GalsaNia.Core.Messages;


namespace GalsaNia.Quatatia.Modules.Trade.Messages
{
	public class TradeSlotsChangedMessage : MessageBase
	{
		public TradeSlotsChangedMessage (object sender) : base (sender)
		{

		}
	}
}
