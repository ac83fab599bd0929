/*
 * Holds one level's rewards. Assigning Reward parses a compact reward string into typed VOReward
 * objects: the string is rewritten as a JSON array, deserialized through RewardConverter, and
 * exposed read-only as Rewards.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Util;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Rewards;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Rewards
{
    public class LevelupRewardData
    {
        private IEnumerable<VOReward> _rewardData;
        private string _rewardString;

        public int Level { get; set; }

        public int Money { get; set; }

        /// <summary>
        /// Stays null until Reward is set to a non-empty string.
        /// </summary>
        public IEnumerable<VOReward> Rewards
        {
            get
            {
                return _rewardData;
            }
        }

        public string Reward
        {
            get
            {
                return _rewardString;
            }
            set
            {
                _rewardString = value;

                // A null or empty string is stored but leaves the previously parsed rewards in
                // place.
                if (_rewardString != string.Empty && _rewardString != null)
                {
                    var json = RewardStringToJson(_rewardString);

                    _rewardData = JsonConvert.DeserializeObject<List<VOReward>>(json, new RewardConverter());
                }
            }
        }

        /// <summary>
        /// Splits entries on ';' and each entry on ':' into type and value, quoting both. For
        /// example, "money:100;card" becomes
        /// [{"type":"money","value":"100"},{"type":"card","value":"0"}]. A missing value becomes
        /// "0", and any text after a second colon is dropped.
        /// </summary>
        private string RewardStringToJson(string rewardString)
        {
            var rewards = rewardString.Split(';');

            rewardString = "[";
            for (int i = 0; i < rewards.Length; i++)
            {
                string value = rewards[i];

                if (i > 0)
                {
                    rewardString += ",";
                }
                string[] pair = value.Split(':');
                rewardString += "{\"type\":\"" + pair[0] + "\",";
                rewardString += "\"value\":\"" + (pair.Count() > 1 ? pair[1] : "0") + "\"}";
            }
            rewardString += "]";
            Logger.Log("RewardString: " + rewardString);
            return rewardString;
        }
    }
}
