/*
 * Bus message holding nothing but its sender; the message type alone is the signal.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Cards;


namespace GalsaNia.Quatatia.Modules.Trade.Messages
{
	public class TradeOffersChangedMessage : MessageBase
	{
		public TradeOffersChangedMessage (object sender) : base (sender)
		{
		}

	}
}
