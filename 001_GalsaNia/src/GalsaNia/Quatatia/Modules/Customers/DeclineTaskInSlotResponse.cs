/*
 * Holds a server reply to declining a slot task: success flag and slot data as raw JSON.
 */
using Newtonsoft.Json.Linq;
namespace GalsaNia.Quatatia.Modules.Customers
{
    public class DeclineTaskInSlotResponse
    {
        public DeclineTaskInSlotResponse()
        {
        }

        public bool Success { get; set; }

        public JToken Slot { get; set; }
    }
}
