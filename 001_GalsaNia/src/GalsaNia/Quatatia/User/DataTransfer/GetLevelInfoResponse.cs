/*
 * Level data implementing ILevel; the two level thresholds bind to snake_case keys, while Level
 * and Xp bind by property name.
 */
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.User.DataTransfer
{
    public class GetLevelInfoResponse : ILevel
    {
        public int Level { get; set; }
        public long Xp { get; set; }

        [JsonProperty("current_level_xp")]
        public long CurrentLevelXp { get; set; }
        [JsonProperty("next_level_xp")]
        public long NextLevelXp { get; set; }
    }
}
