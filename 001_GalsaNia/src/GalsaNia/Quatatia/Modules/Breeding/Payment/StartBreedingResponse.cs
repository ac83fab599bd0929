/*
 * Breeding start response whose payload is deserialized as the new breeding process.
 */
using Newtonsoft.Json.Linq;
using GalsaNia.Quatatia.Payment;

namespace GalsaNia.Quatatia.Modules.Breeding.Payment
{
	public class StartBreedingResponse : PaymentResponse
	{
		public VOBreedingProcess Data { get; set; }

	}
}
