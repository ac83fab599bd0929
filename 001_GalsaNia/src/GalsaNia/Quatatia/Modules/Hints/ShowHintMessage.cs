/*
 * Message carrying a HintConfig whose Text the advisor shows in its expanded container.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Hints
{
    public class ShowHintMessage : MessageBase
    {
        public ShowHintMessage(object sender, HintConfig config) : base(sender)
        {
            Config = config;
        }

        public HintConfig Config { get; private set; }
    }
}
