/*
 * Bus message carrying rewards to grant; RewardManager subscribes to it and passes the rewards on
 * to its granting logic.
 */
using System.Collections.Generic;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Rewards.Messages
{
    public class RewardsReceivedMessage : MessageBase
    {
        public RewardsReceivedMessage(object sender, IEnumerable<VOReward> rewards)
            : base(sender)
        {
            this.Rewards = rewards;
        }

        public IEnumerable<VOReward> Rewards { get; set; }
    }
}
