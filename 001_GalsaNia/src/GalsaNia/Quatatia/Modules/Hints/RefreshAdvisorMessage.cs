/*
 * Message that makes the advisor recompute its text and visibility.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Hints
{
    public class RefreshAdvisorMessage : MessageBase
    {
        public RefreshAdvisorMessage(object sender) : base(sender)
        {
        }
    }
}
