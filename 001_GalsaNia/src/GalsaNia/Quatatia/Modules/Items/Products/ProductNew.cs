using Newtonsoft.Json;
using System;

namespace GalsaNia.Quatatia.Modules.Items.Products
{
    /// <summary>
    /// This class represents an entry of the products array from getping-api.
    /// </summary>
    public class ProductNew
    {
        /// <summary>
        /// Gets or sets the count of this product in the users warehouse.
        /// </summary>
        [JsonProperty("count")]
        public int Count { get; set; }

        /// <summary>
        /// Gets or sets the id of the product.
        /// </summary>
        [JsonProperty("id")]
        public int ProductId { get; set; }

        /// <summary>
        /// Gets the Product template of this product.
        /// </summary>
        [JsonIgnore]
        public IProductTemplate ProductTemplate
        {
            // The getter always throws, so any code that reads this property fails; the JSON
            // serializer skips it because of JsonIgnore.
            get { throw new InvalidOperationException(); }
        }
    }
}
