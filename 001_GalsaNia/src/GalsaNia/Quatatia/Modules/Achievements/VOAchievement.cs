/*
 * Achievement template data read from JSON, where TaskName maps to the "task_name" key.
 */
namespace GalsaNia.Quatatia.Modules.Achievements
{
	using Newtonsoft.Json;

    public class VOAchievement : IAchievement
    {
        public int Id { get; set;  }
		public string Name { get; set; }
		public AchievementQuality Quality { get; set; }
		public string Task { get; set; }
		[JsonProperty("task_name")]
		public string TaskName { get; set; }
    }
}
