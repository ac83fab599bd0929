/*
 * Bus message holding nothing but its sender; its type is the signal.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Cards;


namespace GalsaNia.Quatatia.Modules.Trade.Messages
{
	public class TradeOfferInserted : MessageBase
	{
		public TradeOfferInserted (object sender) : base (sender) { }
	}
}
