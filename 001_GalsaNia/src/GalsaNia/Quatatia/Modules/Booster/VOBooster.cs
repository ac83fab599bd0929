/*
 * Booster pack entry read from JSON, with quality_id, Quality and Count; BoosterWindow sums Count
 * per Quality.
 */
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Booster
{
    public class VOBooster
    {
        [JsonProperty("quality_id")]
        public int QualityId { get; set; }

        public BoosterQuality Quality { get; set; }

        public int Count { get; set; }
    }
}
