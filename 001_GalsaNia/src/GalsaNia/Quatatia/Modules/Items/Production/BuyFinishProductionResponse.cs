/*
 * Payment response for finishing a production. Its Data type declares no fields, so nothing beyond
 * PaymentResponse is read from it.
 */
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Modules.Items.Production
{
    public class BuyFinishProductionResponseData
    {
    }

    public class BuyFinishProductionResponse : PaymentResponse
    {
        public BuyFinishProductionResponseData Data { get; set; }
    }
}
