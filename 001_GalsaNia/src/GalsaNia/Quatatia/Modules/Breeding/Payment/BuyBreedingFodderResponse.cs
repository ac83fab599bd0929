/*
 * Fodder purchase response that keeps its payload as an untyped JSON token.
 */
using Newtonsoft.Json.Linq;
using GalsaNia.Quatatia.Payment;

namespace GalsaNia.Quatatia.Modules.Breeding.Payment
{
    public class BuyBreedingFodderResponse : PaymentResponse
	{
		public JToken Data { get; set; }
	}
}
