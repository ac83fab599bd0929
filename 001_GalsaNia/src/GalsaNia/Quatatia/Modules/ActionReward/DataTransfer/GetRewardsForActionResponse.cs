using GalsaNia.Quatatia.Modules.Rewards.DataTransfer;

namespace GalsaNia.Quatatia.Modules.ActionReward.DataTransfer
{
    /// <summary>
    /// Reply to getRewardsForAction: the rewards granted for the action.
    /// </summary>
    public class GetRewardsForActionResponse : RewardDataResponse
    {
    }
}
