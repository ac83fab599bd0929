/*
 * JSON payload of achievement rewards: a reward list, normal and premium balance gains, and
 * granted XP, read from snake_case keys.
 */
namespace GalsaNia.Quatatia.Modules.Achievements
{
	using System.Collections.Generic;
	using GalsaNia.Quatatia.Modules.Rewards;
	using GalsaNia.Quatatia.User;
	using Newtonsoft.Json;

    public class VOAchievementRewards
	{
        public List<VOReward> Rewards { get; set; }
		[JsonProperty("balance_gain")]
		public int BalanceGain { get; set; }
		[JsonProperty("balance_premium_gain")]
		public int BalancePremiumGain { get; set; }
		[JsonProperty("granted_xp")]
		public ReceivedXp GrantedXp { get; set; }
	}
}
