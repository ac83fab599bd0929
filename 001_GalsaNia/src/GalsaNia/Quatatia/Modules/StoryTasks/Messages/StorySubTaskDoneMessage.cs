/*
 * Bus message carrying the user story sub-task reported as done. The sub-task can only be set
 * through the constructor.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.StoryTasks.Messages
{
    public class StorySubTaskDoneMessage : MessageBase
    {
        public StorySubTaskDoneMessage(object sender, VOUserStorySubTask subTask)
            : base(sender)
        {
            SubTask = subTask;
        }

        public VOUserStorySubTask SubTask
        {
            get;
            private set;
        }
    }
}
