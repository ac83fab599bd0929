/*
 * Accept-offer payment response; CardPartTradeManager reads traded, gained_card and lost_card from
 * Data.
 */
using GalsaNia.Quatatia.Payment;
using Newtonsoft.Json.Linq;


namespace GalsaNia.Quatatia.Modules.Trade.Payment
{
	public class AcceptTradeOfferResponse : PaymentResponse
	{
		public AcceptTradeOfferResponse ()
		{
		}

		public JToken Data { get; set;}
	}
}
