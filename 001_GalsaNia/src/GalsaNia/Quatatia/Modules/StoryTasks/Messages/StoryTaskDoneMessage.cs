/*
 * Bus message carrying the story task reported as done. The task is fixed once the message is
 * constructed.
 */
using GalsaNia.Core.Messages;


namespace GalsaNia.Quatatia.Modules.StoryTasks.Messages
{
    public class StoryTaskDoneMessage : MessageBase
    {
        public StoryTaskDoneMessage(object sender, IStoryTask task)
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
