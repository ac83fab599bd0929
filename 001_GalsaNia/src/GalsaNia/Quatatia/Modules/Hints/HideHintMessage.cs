/*
 * Message that clears the advisor's tutorial hint; the advisor does not read HintType.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Hints
{
    public class HideHintMessage : MessageBase
    {
        public HideHintMessage(object sender, string hintType) : base(sender)
        {
            HintType = hintType;
        }

        public string HintType { get; private set; }
    }
}
