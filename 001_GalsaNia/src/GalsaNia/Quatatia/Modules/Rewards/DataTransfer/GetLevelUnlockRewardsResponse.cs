/*
 * Response data for level unlock rewards: old and new level come from snake_case keys, while Cards
 * and Rewards carry no JsonProperty and are matched by their own names.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GalsaNia.Quatatia.Modules.Cards;

namespace GalsaNia.Quatatia.Modules.Rewards.DataTransfer
{
    public class GetLevelUnlockRewardsResponse : ILevelUnlockRewards
    {
        [JsonProperty("old_level")]
        public int OldLevel { get; set; }

        [JsonProperty("new_level")]
        public int NewLevel { get; set; }

        public List<VOCard> Cards { get; set; }
        
        public List<LevelupRewardData> Rewards { get; set; }
    }
}
