/*
 * Bus message with no data besides its sender.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Park.Messages
{
    public class GameResumedMessage : MessageBase
    {
        public GameResumedMessage(object sender) : base(sender)
        {
        }
    }
}
