/*
 * Bus message that hands the current level-unlock rewards to subscribers, whether freshly fetched
 * or reused from the cache.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Rewards.Messages
{
    public class LevelUnlockRewardsChanged : MessageBase
    {
        public LevelUnlockRewardsChanged(object sender, ILevelUnlockRewards rewards)
            : base(sender)
        {
            this.Rewards = rewards;
        }

        public ILevelUnlockRewards Rewards { get; set; }
    }
}
