/*
 * Server reply to a finish-building purchase; Data is the JSON FinishBuildingRequest applies to
 * the building through UpdateData.
 */
using Newtonsoft.Json.Linq;
using GalsaNia.Quatatia.Payment;

namespace GalsaNia.Quatatia.Park.Payment
{
    public class FinishBuildingResponse : PaymentResponse
    {
        public FinishBuildingResponse()
        {
        }

        public JToken Data { get; set; }
    }
}
