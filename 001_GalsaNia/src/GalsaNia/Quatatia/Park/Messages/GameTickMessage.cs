/*
 * Bus message with no data besides its sender.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Park.Messages
{
    public class GameTickMessage : MessageBase
    {
        public GameTickMessage(object sender) : base(sender)
        {
        }
    }
}
