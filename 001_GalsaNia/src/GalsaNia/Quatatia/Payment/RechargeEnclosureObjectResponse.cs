/*
 * Result of rechargeEnclosureObject, which keeps its Data payload as untyped JSON.
 */
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Payment
{
    public class RechargeEnclosureObjectResponse : PaymentResponse
    {
        public JToken Data;
    }
}
