/*
 * Bus message with no data besides its sender.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Park.Messages
{
    public class ParkResizeMessage : MessageBase
    {
        public ParkResizeMessage(object sender) : base(sender)
        {
        }
    }
}
