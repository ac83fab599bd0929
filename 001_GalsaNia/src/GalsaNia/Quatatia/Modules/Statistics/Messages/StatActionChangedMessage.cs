/*
 * Carries a sender and one action name; the name is set in the constructor and read-only
 * afterwards.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Statistics.Messages
{
    public class StatActionChangedMessage : MessageBase
    {
        public StatActionChangedMessage(object sender, string action) : base(sender)
        {
            Action = action;
        }

        public string Action { get; private set; }
    }
}
