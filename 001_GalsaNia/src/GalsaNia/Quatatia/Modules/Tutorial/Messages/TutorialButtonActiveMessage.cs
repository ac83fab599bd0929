/*
 * Bus message reporting that a tutorial button became active; TutorialButtonActiveCondition
 * matches on its Button's Id and SubId.
 */
using GalsaNia.Quatatia.Modules.Tutorial.Scripts;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Tutorial.Messages
{
    public class TutorialButtonActiveMessage : MessageBase
    {
        public TutorialButtonActiveMessage(object sender, TutorialButton button) : base(sender)
        {
            Button = button;
        }

        public TutorialButton Button { get; private set; }
    }
}
