/*
 * Server reply for a hire. The JSON "data" field becomes the newly hired employee.
 */
using GalsaNia.Quatatia.Payment;
using Newtonsoft.Json;


namespace GalsaNia.Quatatia.Modules.Employees.Payment
{
	public class BuyEmployeeResponse : PaymentResponse {
        public BuyEmployeeResponse() { }
		[JsonProperty("data")]
		public VOEmployee BoughtEmployee { get; set; }
	}
}
