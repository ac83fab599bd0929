/*
 * Carries the outcome of a payment request: result, resulting balance, detail text, the failure
 * reason read from the JSON field "error_reason", and the originating request.
 */
using GalsaNia.Quatatia.Payment.Requests;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Payment
{
    public abstract class PaymentResponse
    {

        protected PaymentResponse()
        {
        }

        public PaymentResultIdent Result { get; set; }

        public Balance Balance { get; set; }

        public string Detail { get; set; }

        [JsonProperty("error_reason")]
        public PaymentFailure ErrorReason { get; set; }

        public IPaymentRequest Request {
            get;
            set;
        }
    }
}
