/*
 * Bus message with no payload; only the sender is carried.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Tutorial.Messages
{
    public class TutorialsInitializedMessage : MessageBase
    {
        public TutorialsInitializedMessage(object sender) : base(sender)
        {

        }
    }
}
