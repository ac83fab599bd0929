using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Items.Products
{
    /// <summary>
    /// This class represents an entry of the products_change array from getping-api.
    /// </summary>
    public class ProductChanged
    {
        /// <summary>
        /// Gets or sets The amount of this product what was changed in the warehouse.
        /// </summary>
        [JsonProperty("amount")]
        public int Amount { get; set; }

        /// <summary>
        /// Gets or sets the id of the product.
        /// </summary>
        [JsonProperty("id")]
        public int ProductId { get; set; }
    }
}
