/*
 * Saved state of one tutorial: its type, completion flag and list of step entries.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Tutorial
{
    public class TutorialProgress
    {
        public string Type { get; set; }

        [JsonProperty("fullfilled")]
        public bool Fulfilled { get; set; }

        public List<ProgressEntry> Progress { get; set; }
    }
}
