using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Payment
{
    /// <summary>
    /// One real-money product as the server offers it: its app-store identifier, and whether it is a
    /// package of goods (such as the starter pack) rather than premium currency.
    /// </summary>
    public class VOPaymentConfig
    {
        [JsonProperty("identifier")]
        public string Identifier { get; set; }

        [JsonProperty("is_product_package")]
        public bool isProductPackage { get; set; }
    }
}
