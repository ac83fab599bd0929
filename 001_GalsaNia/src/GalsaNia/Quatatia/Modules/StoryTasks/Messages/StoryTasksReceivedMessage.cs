/*
 * Bus message with no payload beyond its sender, signalling that story tasks were received.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.StoryTasks.Messages
{
    public class StoryTasksReceivedMessage : MessageBase
    {
        public StoryTasksReceivedMessage(object sender) : base(sender)
        {
        }
    }
}
