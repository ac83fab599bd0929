/*
 * One product and amount within a conversion, either a source or the result, with links to its
 * template and its owning conversion.
 */
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Items.Production
{
    public class VOProductConversionEntry : IProductConversionEntry
    {

        [JsonProperty("product_id")]
        public int ProductId { get; set; }

        public int Quantity { get; set; }

        public Products.IProductTemplate Product { get; set; }
        public IProductConversion ProductConversion { get; set; }
    }
}
