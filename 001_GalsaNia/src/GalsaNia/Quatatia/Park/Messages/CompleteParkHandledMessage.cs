/*
 * Bus message with no data besides its sender.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Park.Messages
{
    public class CompleteParkHandledMessage : MessageBase
    {
        public CompleteParkHandledMessage(object sender) : base(sender)
        {
        }
    }
}
