/*
 * JSON reply to selling a product: units sold, money granted and the product id.
 */
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Items.Products.DataTransfer
{
    public class SellProductResponse
    {
        [JsonProperty("sell_amount")]
        public int SellAmount { get; set; }

        [JsonProperty("granted_money")]
        public int GrantedMoney { get; set; }

        [JsonProperty("product_id")]
        public int ProductId { get; set; }

        /// <summary>
        /// Has no JsonProperty attribute, so Newtonsoft maps it by its own name.
        /// </summary>
        public bool Success { get; set; }
    }
}
