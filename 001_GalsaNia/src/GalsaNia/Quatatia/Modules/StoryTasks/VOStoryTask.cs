/*
 * Definition of one story task. Its Level orders the task lists, and reward is a write-only string
 * that is parsed into Rewards.
 */
using GalsaNia.Quatatia.Modules.StoryTasks;
using GalsaNia.Quatatia.Modules.StoryTasks.DataTransfer;
using GalsaNia.Quatatia.Modules.Rewards;

namespace GalsaNia.Quatatia.Modules.StoryTasks
{
    public class VOStoryTask : IStoryTask
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public int Xp { get; set; }

        public int Level { get; set; }

        public VOReward[] Rewards { get; set; }

        /// <summary>
        /// Write-only: splits the value on ';' and parses each piece with VOReward.ParseReward into
        /// a new Rewards array, so "a;b" gives two entries. A null or empty value leaves Rewards
        /// unchanged.
        /// </summary>
        public string reward
        {
            set
            {
                if (value == string.Empty || value == null)
                {
                    return;
                }
                string[] rewards = value.Split(';');
                Rewards = new VOReward[rewards.Length];
                for (int i = 0; i < rewards.Length; i++)
                {
                    Rewards[i] = VOReward.ParseReward(rewards[i]);
                }
            }
        }

        public string Character { get; set; }
    }
}
