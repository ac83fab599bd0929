/*
 * Bus message carrying only its sender; its type is the whole signal.
 */
using GalsaNia.Core.Messages;


namespace GalsaNia.Quatatia.Modules.Trade.Messages
{
	public class TradeOfferAcceptedMessage : MessageBase
	{

		public TradeOfferAcceptedMessage (object sender) : base (sender)
		{
			
		}

	}
}
