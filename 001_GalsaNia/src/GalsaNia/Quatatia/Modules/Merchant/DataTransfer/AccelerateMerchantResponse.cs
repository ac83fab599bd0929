using GalsaNia.Quatatia.Payment;
using Newtonsoft.Json.Linq;

namespace Galsania.Quatatia.Modules.Merchant.DataTransfer
{
    /// <summary>
    /// Server reply to ending a slot's cooldown. Data holds the refreshed slot.
    /// </summary>
    public class AccelerateMerchantResponse : PaymentResponse
    {
        public JToken Data { get; set; }
    }
}
