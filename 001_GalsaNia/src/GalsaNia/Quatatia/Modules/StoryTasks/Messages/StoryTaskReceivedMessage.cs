/*
 * Bus message carrying one received story task. The task is fixed once the message is constructed.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.StoryTasks.Messages
{
    public class StoryTaskReceivedMessage : MessageBase
    {
        public StoryTaskReceivedMessage(object sender, IStoryTask task)
            : base(sender)
        {
            Task = task;
        }

        public IStoryTask Task
        {
            get;
            private set;
        }
    }
}
