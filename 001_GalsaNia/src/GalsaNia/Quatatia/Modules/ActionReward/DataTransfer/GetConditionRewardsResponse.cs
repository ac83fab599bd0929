using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.ActionReward.DataTransfer
{
    /// <summary>
    /// Reply to getConditionRewards: the list of condition rewards.
    /// </summary>
    public class GetConditionRewardsResponse : List<ConditionReward>
    {
    }
}
