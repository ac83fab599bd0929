/*
 * Definition of one subtask of a story task, read from JSON, with its snake_case keys mapped by
 * attribute; StoryTask is filled in by StoryTaskManager after loading.
 */
using GalsaNia.Quatatia.Modules.StoryTasks;
using GalsaNia.Quatatia.Modules.StoryTasks.DataTransfer;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.StoryTasks
{ 
    public class VOStorySubTask : IStorySubTask
    {
        public int Id { get; set; }

        [JsonProperty("story_task_id")]
        public int StoryTaskId { get; set; }

        public string Task { get; set; }

        public string Name { get; set; }

        [JsonProperty("progress_dependent")]
        public bool ProgressDependent { get; set; }

        public IStoryTask StoryTask { get; set; }
    }
}
