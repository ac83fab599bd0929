/*
 * Pairs a level with the XP it needs, read from the xp_needed key.
 */
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.User
{
    public class LevelXpInfo
    {
        public int Level { get; set; }
        [JsonProperty("xp_needed")]
        public long XpNeeded { get; set; }
    }
}
