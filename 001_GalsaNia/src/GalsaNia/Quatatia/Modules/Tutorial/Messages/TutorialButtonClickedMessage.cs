/*
 * Bus message for a tutorial button click; TutorialButtonClickedCondition checks its Button's Id
 * and SubId.
 */
using GalsaNia.Quatatia.Modules.Tutorial.Scripts;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Tutorial.Messages
{
    public class TutorialButtonClickedMessage : MessageBase
    {
        public TutorialButtonClickedMessage(object sender, TutorialButton button) : base(sender)
        {
            Button = button;
        }

        public TutorialButton Button { get; private set; }
    }
}
