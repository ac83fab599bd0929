/*
 * Saved state of one tutorial step: its type, step id, completion flag and per-condition counters.
 * The completion flag is stored under the JSON key "fullfilled", so saved data depends on that
 * exact spelling.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Tutorial
{
    public class ProgressEntry
    {
        [JsonProperty("type")]
        public string Type { get; set; }
        [JsonProperty("stepID")]
        public string StepId { get; set; }
        [JsonProperty("fullfilled")]
        public bool Fulfilled { get; set; }
        [JsonProperty("conditions")]
        public List<ConditionProgress> ConditionsProgress { get; set; }
    }
}
