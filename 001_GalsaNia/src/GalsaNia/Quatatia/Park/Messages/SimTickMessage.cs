/*
 * Bus message with no data besides its sender.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Park.Messages
{
    public class SimTickMessage : MessageBase
    {
        public SimTickMessage(object sender) : base(sender)
        {
        }
    }
}
