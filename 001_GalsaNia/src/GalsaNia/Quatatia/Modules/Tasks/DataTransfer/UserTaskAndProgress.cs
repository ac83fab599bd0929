/*
 * Server payload pairing a user mini task with its done flag, float progress and granted XP,
 * mapped by Json.NET names.
 */
namespace GalsaNia.Quatatia.Modules.Tasks.DataTransfer
{
    using Newtonsoft.Json;
    using User;

    public class UserTaskAndProgress
    {
        [JsonProperty("user_task")]
        public VOUserMiniTask UserTask { get; set; }

        [JsonProperty("task_done")]
        public bool TaskDone { get; set; }
        public float Progress { get; set; }

        [JsonProperty("granted_xp")]
        public ReceivedXp GrantedXp { get; set; }
    }
}
