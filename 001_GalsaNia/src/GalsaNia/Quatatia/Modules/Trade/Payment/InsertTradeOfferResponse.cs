/*
 * Insert-offer payment response; CardPartTradeManager reads traded, gained_card and lost_card from
 * Data.
 */
using GalsaNia.Quatatia.Payment;
using Newtonsoft.Json.Linq;


namespace GalsaNia.Quatatia.Modules.Trade.Payment
{
	public class InsertTradeOfferResponse : PaymentResponse
	{
		public InsertTradeOfferResponse ()
		{
		}

		public JToken Data { get; set;}
	}
}
