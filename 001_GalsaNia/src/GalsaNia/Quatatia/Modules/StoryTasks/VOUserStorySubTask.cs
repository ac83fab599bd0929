/*
 * Holds one user's state for a story sub-task. It is filled either by Json.NET attribute mapping
 * or by assigning a raw JObject to user_story_sub_task, which parses each field by hand.
 * IsFinished combines the server's fulfilled flag with an optional attached task evaluator.
 */
namespace GalsaNia.Quatatia.Modules.StoryTasks
{
    using System;
    using Tasks;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using GalsaNia.Quatatia.Modules.Achievements;
    using GalsaNia.Quatatia.Services;
    using GalsaNia.Quatatia.User;
    using GalsaNia.Core;


    public class VOUserStorySubTask
    {
        public IStorySubTask StorySubTask;

        public ITask TaskEvaluator { get; set; }

        /// <summary>
        /// Write-only. Each numeric field is read through ToString and int.Parse, so a missing key
        /// or non-numeric text throws. Read becomes true only for the exact text "1".
        /// </summary>
        public JObject user_story_sub_task
        {
            set
            {
                Id = int.Parse(value["id"].ToString());
                UserId = int.Parse(value["user_id"].ToString());
                StorySubTaskId = int.Parse(value["story_sub_task_id"].ToString());
                Count = int.Parse(value["count"].ToString());
                Read = value["read"].ToString() == "1";
                // The completed token is re-serialized as compact JSON. A JSON null gives the text
                // "null" and leaves CompleteDate unchanged, which is default(DateTime) if it was
                // never set.
                string jsonString = value["completed"].ToString(Formatting.None);
                if (jsonString != "null")
                {
                        CompleteDate = JsonConvert.DeserializeObject<DateTime>(jsonString);
                }
            }
        }
        public int Id { get; set; }
        [JsonProperty("user_id")]
        public int UserId { get; set; }
        [JsonProperty("story_sub_task_id")]
        public int StorySubTaskId { get; set; }
        public int Count { get; set; }
        public Boolean Read { get; set; }
        public System.DateTime CompleteDate { get; set; }
        [JsonProperty("was_fullfilled")]
        public bool WasFullfilled { get; set; }
        [JsonProperty("sub_task_done")]
        public bool SubTaskDone { get; set; }
        public float Progress { get; set; }
        public float Target { get; set; }
        public ReceivedXp granted_xp { get; set; }
        public VOAchievementRewards rewards { get; set; }

        public Boolean IsFinished()
        {
            // True when the server marked it fulfilled, or when an evaluator is attached and
            // reports finished. With no evaluator, only WasFullfilled counts.
            return WasFullfilled || (TaskEvaluator != null && TaskEvaluator.IsFinished);
        }
    }
}
