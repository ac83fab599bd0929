/*
 * Story task data: id, name, level, character, XP and a VOReward array.
 */
using GalsaNia.Quatatia.Modules.Rewards;

namespace GalsaNia.Quatatia.Modules.StoryTasks
{
    public interface IStoryTask
    {
        int Id { get; set; }
        string Name { get; set; }
        int Level { get; set; }
        VOReward[] Rewards { get; set; }
        string Character { get; set; }
        int Xp { get; set; }
    }
}
