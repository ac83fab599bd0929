/*
 * Bus message that reports an amount of stored park money granted by a reward.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Rewards.Messages
{
    public class ParkMoneyAddedMessage : MessageBase
    {
        public ParkMoneyAddedMessage(object sender, int amount)
            : base(sender)
        {
            Amount = amount;
        }

        public int Amount { get; set; }
    }
}
