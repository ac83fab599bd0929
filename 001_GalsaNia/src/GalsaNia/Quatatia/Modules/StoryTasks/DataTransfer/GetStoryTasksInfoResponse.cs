/*
 * Story task info response whose field names match JSON keys directly; each list holds one record
 * kind.
 */
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.StoryTasks.DataTransfer
{
    public class GetStoryTasksInfoResponse
    {
        public List<VOStoryTask> story_tasks;

        public List<VOStorySubTask> story_sub_tasks;

        public List<VOUserStorySubTask> user_sub_tasks;
    }
}
