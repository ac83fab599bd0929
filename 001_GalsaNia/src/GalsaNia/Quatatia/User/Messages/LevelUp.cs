/*
 * Message for a level change, carrying the previous level number, the new level state as an
 * ILevel, the granted rewards and the newly assigned story tasks. The constructor only stores
 * these values, and each stays publicly settable afterwards.
 */
using System.Collections.Generic;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Modules.StoryTasks.DataTransfer;

namespace GalsaNia.Quatatia.User.Messages
{
    public class LevelUp : MessageBase
    {
        public LevelUp(object sender, int oldLevel, ILevel newLevel, IEnumerable<VOReward> rewards, IEnumerable<NewUserStoryTask> storyTasks)
            : base(sender)
        {
            OldLevel = oldLevel;
            NewLevel = newLevel;
            Rewards = rewards;
            NewStoryTasks = storyTasks;
        }

        public int OldLevel { get; set; }
        public ILevel NewLevel { get; set; }
        public IEnumerable<VOReward> Rewards { get; set; }
        public IEnumerable<NewUserStoryTask> NewStoryTasks { get; set; }
    }
}
