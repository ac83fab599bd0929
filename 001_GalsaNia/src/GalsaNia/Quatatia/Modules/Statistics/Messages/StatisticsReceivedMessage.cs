/*
 * Carries only a sender and no payload; the message type itself is the signal.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Statistics.Messages
{
    public class StatisticsReceivedMessage : MessageBase
    {

        public StatisticsReceivedMessage(object sender) : base(sender)
        {
        }
    }
}
