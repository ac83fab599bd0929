/*
 * Response of the refill call, carrying the Wonder's updated data as raw JSON in Data.
 */
namespace GalsaNia.Quatatia.Modules.Wonder
{
	using GalsaNia.Quatatia.Payment;
	using Newtonsoft.Json.Linq;

	public class RefillWonderResponse : PaymentResponse
	{
		public RefillWonderResponse() : base() { }

		public JToken Data
		{
			get;
			set;
		}
	}
}
