/*
 * Data object for a user's mini task state: count, progress and task_id are bound to JSON fields,
 * while Task, TaskTemplate and Evaluating carry no JSON name mapping.
 */
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Tasks
{
    public class VOUserMiniTask : IUserMiniTask
    {
        public VOUserMiniTask()
        {
        }

        public int Id { get; set; }

        [JsonProperty("count")] 
        public float ServerCount { get; set; }

        [JsonProperty("progress")]
        public float ServerProgress { get; set; }

        [JsonProperty("task_id")]
        public int TaskId { get; set; }

        public ITask Task { get; set; }

        public IMiniTask TaskTemplate { get; set; }
        
        public bool Evaluating { get; set; }
    }
}
