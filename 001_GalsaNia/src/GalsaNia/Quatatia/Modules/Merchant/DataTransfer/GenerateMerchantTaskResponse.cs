using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Galsania.Quatatia.Modules.Merchant.DataTransfer
{
    /// <summary>
    /// Server reply to generating new tasks for a slot, with the slot as raw JSON.
    /// </summary>
    public class GenerateMerchantTaskResponse
    {
        public bool Success { get; set; }

        [JsonProperty("slot_id")]
        public int SlotId { get; set; }

        public JToken Slot { get; set; }
    }
}
