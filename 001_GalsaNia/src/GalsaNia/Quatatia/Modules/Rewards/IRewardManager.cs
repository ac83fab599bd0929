/*
 * Contract for fetching level unlock rewards, showing a level-up preview, and granting rewards
 * given as a Json.NET JToken.
 */
using Newtonsoft.Json.Linq;
using GalsaNia.Quatatia.Modules.Rewards.DataTransfer;

namespace GalsaNia.Quatatia.Modules.Rewards {
public interface IRewardManager {
    void GetLevelUnlockRewards();
    void ShowLevelUpPreview();
    void GrantRewardsFromJson(JToken rewardJson);
}
}
