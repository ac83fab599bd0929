/*
 * Reply for a contract extension. Its "data" stays a raw JSON token so ExtendEmployeeRequest can
 * populate the existing employee from it.
 */
using GalsaNia.Quatatia.Payment;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;


namespace GalsaNia.Quatatia.Modules.Employees.Payment
{
	public class ExtendEmployeeResponse : PaymentResponse {
        public ExtendEmployeeResponse() { }
		[JsonProperty("data")]
		public JToken BoughtEmployee { get; set; }
	}
}
