/*
 * JSON shape of the evaluate reply. AchievementDone decides between a progress update from
 * RealProgress and a reward grant that uses Rewards and GrantedXp. Error has no JsonProperty, so
 * it binds by its property name.
 */
using GalsaNia.Quatatia.User;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Achievements.DataTransfer
{
    public class EvaluateUserAchievementResponse
    {
        public EvaluateUserAchievementResponse()
        {
        }

        [JsonProperty("user_achievement_id")]
        public int UserAchievementId { get; set; }
        [JsonProperty("achievement_done")]
        public bool AchievementDone { get; set; }
        public bool Error { get; set; }
        [JsonProperty("progress")]
        public int RealProgress { get; set; }
        [JsonProperty("achievement_rewards")]
        public VOAchievementRewards Rewards { get; set; }
        [JsonProperty("granted_xp")]
        public ReceivedXp GrantedXp { get; set; }
    }
}
