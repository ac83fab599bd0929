/*
 * Server reply to a finish-animal purchase; Data is the JSON that FinishAnimalRequest passes to
 * the animal's UpdateData.
 */
using Newtonsoft.Json.Linq;
using GalsaNia.Quatatia.Payment;

namespace GalsaNia.Quatatia.Park.Payment
{
    public class FinishAnimalResponse : PaymentResponse
    {
        public FinishAnimalResponse()
        {
        }

        public JToken Data { get; set; }
    }
}
