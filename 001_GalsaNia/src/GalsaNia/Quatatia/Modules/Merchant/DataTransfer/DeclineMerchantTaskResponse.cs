using Newtonsoft.Json.Linq;

namespace Galsania.Quatatia.Modules.Merchant.DataTransfer
{
    /// <summary>
    /// Server reply to declining the tasks of a slot, with the slot as raw JSON.
    /// </summary>
    public class DeclineMerchantTaskResponse
    {
        public bool Success { get; set; }

        public JToken Slot { get; set; }
    }
}
