/*
 * Payment reply for buyBoosterTry; reveal_left says whether a reveal remains, which BoosterManager
 * maps to RevealsLeft 1 or 0.
 */
using GalsaNia.Quatatia.Payment;
using Newtonsoft.Json;
namespace GalsaNia.Quatatia.Modules.Booster.Payment
{
    public class BuyAnotherTryResponse:PaymentResponse
    {
        public BuyAnotherTryData Data { get; set; }
    }

    public class BuyAnotherTryData
    {
        [JsonProperty("reveal_left")]
        public bool RevealLeft { get; set; }
    }
}
