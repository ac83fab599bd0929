/*
 * Level-up data: the new level and the granted money and premium come from snake_case JSON keys,
 * while Cards and Rewards are matched by their property names.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using GalsaNia.Quatatia.Modules.Cards;

namespace GalsaNia.Quatatia.Modules.Rewards
{
    public class LevelUpInfo
    {
        [JsonProperty("new_level")]
        public int NewLevel { get; set; }

        [JsonProperty("money_granted")]
        public int Money { get; set; }

        [JsonProperty("premium_granted")]
        public int Premium { get; set; }

        public List<VOCard> Cards { get; set; }

        public List<VOReward> Rewards { get; set; }
    }
}
