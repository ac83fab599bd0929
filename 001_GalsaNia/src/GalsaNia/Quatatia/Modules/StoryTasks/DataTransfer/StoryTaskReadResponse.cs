/*
 * Response that identifies a story task by id, read from "story_task_id".
 */
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.StoryTasks.DataTransfer
{
    public class StoryTaskReadResponse
    {
        [JsonProperty("story_task_id")]
        public int StoryTaskId
        {
            get;
            set;
        }
    }
}
