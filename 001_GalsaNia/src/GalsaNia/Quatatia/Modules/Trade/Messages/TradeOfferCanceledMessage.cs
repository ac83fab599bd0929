/*
 * Bus message carrying only its sender; its type is the whole signal.
 */
using GalsaNia.Core.Messages;


namespace GalsaNia.Quatatia.Modules.Trade.Messages
{
	public class TradeOfferCanceledMessage : MessageBase
	{

		public TradeOfferCanceledMessage (object sender) : base (sender)
		{
			
		}

	}
}
