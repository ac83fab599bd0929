/*
 * JSON model for one slot entry: an id plus cell coordinates, mapped by camelCase property names.
 */
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Employees
{
    public class NetworkEntry
    {
        public NetworkEntry()
        {
        }

        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("cellX")]
        public int CellX { get; set; }

        [JsonProperty("cellY")]
        public int CellY { get; set; }
    }
}
