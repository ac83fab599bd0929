/*
 * Bus message carrying a user mini task whose state should be updated, together with its sender.
 */
namespace GalsaNia.Quatatia.Modules.Tasks.Messages
{
    using GalsaNia.Core.Messages;
    using StoryTasks;

    public class UpdateMiniTaskMessage : MessageBase
    {
        public UpdateMiniTaskMessage(object sender, IUserMiniTask task) : base(sender)
        {
            Task = task;
        }

        public IUserMiniTask Task { get; private set; }
    }
}
