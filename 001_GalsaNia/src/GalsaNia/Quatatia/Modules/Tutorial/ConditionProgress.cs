/*
 * Saved counter for one condition, read and written by Newtonsoft.Json as the "id" and "progress"
 * keys.
 */
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Tutorial
{
    public class ConditionProgress
    {
        [JsonProperty("id")]
        public int Id { get; set; }
        [JsonProperty("progress")]
        public int Progress { get; set; }
    }
}
