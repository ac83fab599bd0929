/*
 * JSON payload listing newly added products, per-product warehouse amount changes and the current
 * food value after a change.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Items.Products
{
    public class ProductsChanged
    {
        [JsonProperty("products_new")]
        public List<ProductNew> ProductsNew { get; set; }

        [JsonProperty("products_change")]
        public List<ProductChanged> ProductsChange { get; set; }

        [JsonProperty("current_food")]
        public float CurrentFood { get; set; }
    }
}
