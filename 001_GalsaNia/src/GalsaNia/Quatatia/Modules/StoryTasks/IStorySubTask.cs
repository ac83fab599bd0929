/*
 * Story sub-task data, linked to its parent both by the IStoryTask reference and by StoryTaskId.
 */
namespace GalsaNia.Quatatia.Modules.StoryTasks
{
    public interface IStorySubTask
    {
        IStoryTask StoryTask { get; set; }
        int Id { get; set; }
        string Name { get; set; }
        bool ProgressDependent { get; set; }
        int StoryTaskId { get; set; }
        string Task { get; set; }
    }
}
