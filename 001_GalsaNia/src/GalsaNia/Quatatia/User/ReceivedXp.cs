/*
 * Maps an XP grant result onto ILevel: the new XP and new level fill Xp and Level, while the old
 * values, granted amounts, rewards and new story tasks sit alongside. Level thresholds arrive as
 * nested objects and are flattened into plain numbers by the two read-only properties.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Modules.StoryTasks.DataTransfer;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.User
{
    public class ReceivedXp : ILevel
    {
        [JsonProperty("new_xp")]
        public long Xp { get; set; }
        [JsonProperty("new_level")]
        public int Level { get; set; }

        /// <summary>
        /// A value of -1 marks a missing current_level_xp object; otherwise its XpNeeded is
        /// returned, and NextLevelXp works the same way on next_level_xp.
        /// </summary>
        public long CurrentLevelXp {
            get { return (current_level_xp != null ? current_level_xp.XpNeeded : -1); }
        }
        public long NextLevelXp {
            get { return (next_level_xp != null ? next_level_xp.XpNeeded : -1); }
        }
        /// <summary>
        /// Without JsonProperty, these snake_case property names bind to the JSON keys directly.
        /// </summary>
        public LevelXpInfo next_level_xp { get; set; }
        public LevelXpInfo current_level_xp { get; set; }
        [JsonProperty("xp_granted")]
        public int XpGranted { get; set; }
        [JsonProperty("xp")]
        public long OldXp { get; set; }
        [JsonProperty("level")]
        public int OldLevel { get; set; }
        [JsonProperty("level_up")]
        public bool LevelUp { get; set; }
        public List<VOReward> Rewards { get; set; }
        [JsonProperty("money_granted")]
        public int MoneyGranted { get; set; }
        [JsonProperty("premium_granted")]
        public int PremiumGranted { get; set; }
        [JsonProperty("story_tasks")]
        public List<NewUserStoryTask> NewStoryTasks;
    }
}
