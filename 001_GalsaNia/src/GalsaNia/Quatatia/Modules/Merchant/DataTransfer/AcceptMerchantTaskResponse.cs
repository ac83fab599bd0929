using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Items.Products.DataTransfer;
using GalsaNia.Quatatia.User;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Galsania.Quatatia.Modules.Merchant.DataTransfer
{
    /// <summary>
    /// Server reply to fulfilling a merchant task: the slot as raw JSON, the xp and money granted
    /// and the sales of the delivered products.
    /// </summary>
    public class AcceptMerchantTaskResponse
    {
        public bool Success { get; set; }

        [JsonProperty("slot_id")]
        public int SlotId { get; set; }

        public JToken Slot { get; set; }

        [JsonProperty("granted_xp")]
        public ReceivedXp GrantedXp { get; set; }

        [JsonProperty("granted_money")]
        public int GrantedMoney { get; set; }

        [JsonProperty("products_sold")]
        public List<SellProductResponse> ProductsSold { get; set; }
    }
}
