/*
 * Bus message carrying the id of a story task that has been read. The id is settable only at
 * construction.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.StoryTasks.Messages
{
    public class StoryTaskReadMessage : MessageBase
    {
        public StoryTaskReadMessage(object sender, int taskId) : base(sender)
        {
            TaskId = taskId;
        }

        public int TaskId
        {
            get;
            private set;
        }
    }
}
