/*
 * Contract for story tasks: lists user sub-tasks, unlocked tasks and all tasks, checks done state
 * by id, reports new tasks and marks a task read.
 */
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.StoryTasks
{
    public interface IStoryTaskManager
    {
        IEnumerable<VOUserStorySubTask> GetUserStorySubTasks();
        IEnumerable<StoryTaskInfo> GetUnlockedTasks();
        IEnumerable<IStoryTask> GetStoryTasks();
        bool IsStoryTaskDone(int storyTaskId);
        bool HasNewStoryTasks();
        void StoryTaskRead(int storyTaskId);
    }
}
