/*
 * Bus message announcing a finished tutorial; TutorialFinishedCondition compares its Tutorial's
 * Name with the configured id.
 */
using GalsaNia.Quatatia.Modules.Tutorial;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Tutorial.Messages
{
    public class TutorialFinishedMessage : MessageBase
    {
        public TutorialFinishedMessage(object sender, ITutorial tutorial) : base(sender)
        {
            Tutorial = tutorial;
        }

        public ITutorial Tutorial { get; private set; }
    }
}
