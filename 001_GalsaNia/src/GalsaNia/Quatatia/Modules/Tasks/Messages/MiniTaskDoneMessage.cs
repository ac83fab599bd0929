/*
 * Bus message announcing that a user mini task is done, carrying that task and its sender.
 */
namespace GalsaNia.Quatatia.Modules.Tasks.Messages
{
    using GalsaNia.Core.Messages;
    using StoryTasks;

    public class MiniTaskDoneMessage : MessageBase
    {
        public MiniTaskDoneMessage(object sender, IUserMiniTask task) : base(sender)
        {
            Task = task;
        }

        public IUserMiniTask Task { get; private set; }
    }
}
