/*
 * Response data for a granted reward: currency gains, the XP granted, and a reward list that is
 * parsed into VOReward objects as it is set.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Modules.Rewards.DataTransfer
{
    public class RewardDataResponse
    {
        [JsonProperty("balance_gain")]
        public int BalanceGain { get; set; }

        [JsonProperty("balance_premium_gain")]
        public int BalancePremiumGain { get; set; }

        public User.ReceivedXp granted_xp { get; set; }

        [JsonProperty("rewards")]
        public JToken Rewards {
            set {
                // Rewards is write-only. An empty JSON array, whose text is "[]", leaves
                // ParsedRewards unchanged, so it stays null unless it was set before; otherwise
                // each element goes through VOReward.ParseReward in order.
                if (value.ToString() != "[]") {
                    var tokens = value.ToArray();
                    var parsedRewards = new VOReward[tokens.Length];

                    for (var i = 0; i < tokens.Length; i++) {
                        parsedRewards[i] = VOReward.ParseReward(tokens[i]);
                    }

                    ParsedRewards = parsedRewards;
                }
            }
        }

        public IEnumerable<VOReward> ParsedRewards;
    }
}
