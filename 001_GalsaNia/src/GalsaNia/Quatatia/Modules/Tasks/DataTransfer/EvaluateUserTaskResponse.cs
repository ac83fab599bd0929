/*
 * Server result of evaluating a user task, mapped by Json.NET. It carries the completion flag,
 * granted XP, an integer progress and any newly issued mini tasks.
 */
namespace GalsaNia.Quatatia.Modules.Tasks.DataTransfer
{
    using System.Collections.Generic;
    using Newtonsoft.Json;
    using User;

    public class EvaluateUserTaskResponse
    {
        [JsonProperty("user_task_id")]
        public int UserTaskId { get; set; }

        [JsonProperty("task_done")]
        public bool TaskDone { get; set; }

        [JsonProperty("granted_xp")]
        public ReceivedXp GrantedXp { get; set; }
        public int Progress { get; set; }

        [JsonProperty("new_tasks")]
        public List<VOUserMiniTask> newTasks { get; set; }
    }
}
