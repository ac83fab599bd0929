/*
 * Holds the deserialized server reply to completing a customer task in a slot, adding to the
 * inherited product changes a success flag, balance change, granted experience, slot data, and the
 * sold product and amount.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.User;

namespace GalsaNia.Quatatia.Modules.Customers
{
    public class CompleteTaskInSlotResponse : ProductsChanged
    {
        public bool Success { get; set; }

        public BalanceChange Balance { get; set; }
        [JsonProperty("granted_xp")]
        public ReceivedXp GrantedXp { get; set; }
        [JsonProperty("slot_id")]
        public int SlotId { get; set; }
        /// <summary>
        /// Kept as an untyped JSON token instead of being bound to a class.
        /// </summary>
        public JToken Slot { get; set; }

        [JsonProperty("product_id")]
        public int ProductId { get; set; }
        [JsonProperty("sell_amount")]
        public int SellAmount { get; set; }
    }
}
