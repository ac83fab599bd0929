/*
 * Bus message published once for each user task that a reward generated, carrying that task.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Tasks;

namespace GalsaNia.Quatatia.Modules.Rewards.Messages
{
    public class UserTaskGeneratedMessage : MessageBase
    {
        public UserTaskGeneratedMessage(object sender, VOUserMiniTask task)
            : base(sender)
        {
            Task = task;
        }

        public VOUserMiniTask Task { get; set; }
    }
}
