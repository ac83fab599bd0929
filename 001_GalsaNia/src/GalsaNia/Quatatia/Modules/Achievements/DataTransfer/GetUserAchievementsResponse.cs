/*
 * JSON shape of the user-achievement reply: a list with one entry per user achievement, each
 * holding the record, its finish flags, progress and rewards. Error and Progress have no
 * JsonProperty and bind by their property names.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Achievements.DataTransfer
{
    public class  UserAchievementData
    {
        public UserAchievementData()
        {
        }

        [JsonProperty("user_achievement")]
        public VOUserAchievement UserAchievement { get; set; }
        [JsonProperty("was_finished")]
        public bool WasFinished { get; set; }
        [JsonProperty("achievement_done")]
        public bool AchievementDone { get; set; }
        public bool Error { get; set; }
        public float Progress { get; set; }
        [JsonProperty("achievement_rewards")]
        public VOAchievementRewards Rewards { get; set; }
    }

    public class GetUserAchievementsResponse : List<UserAchievementData>
    {
    }
}
