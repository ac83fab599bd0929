/*
 * Reply of getBoosterCount; the JSON field booster_count maps to Count.
 */
using Newtonsoft.Json;
namespace GalsaNia.Quatatia.Modules.Booster.DataTransfer
{
    public class GetBoosterCountResponse
    {
        [JsonProperty("booster_count")]
        public int Count { get; set; }
    }
}
