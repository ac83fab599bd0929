/*
 * Message wrapping a ReceivedXp, the XP grant result with its level thresholds, rewards and story
 * tasks.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.User.Messages
{
    public class XpReceivedMessage : MessageBase
    {
        public XpReceivedMessage(object sender, ReceivedXp receivedXp)
            : base(sender)
        {
            ReceivedXp = receivedXp;
        }

        public ReceivedXp ReceivedXp { get; set; }
    }
}
