/*
 * Bus message carrying only its sender, signalling that a visitor entered.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Visitors
{
    public class VisitorEnteredMessage : MessageBase
    {
        public VisitorEnteredMessage(object sender)
            : base(sender)
        {
        }
    }
}
