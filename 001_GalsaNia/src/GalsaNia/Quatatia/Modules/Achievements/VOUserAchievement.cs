/*
 * A user's progress on one achievement template, read from JSON. It counts as finished once the
 * nullable Finished timestamp holds a value.
 */
using System;
using GalsaNia.Quatatia.Modules.Tasks;

namespace GalsaNia.Quatatia.Modules.Achievements
{
	using Newtonsoft.Json;

	public class VOUserAchievement : IUserAchievement
	{
		public int Id { get; set; }
		public DateTime? Finished { get; set; }

		[JsonProperty("achievement_id")]
		public int AchievementTemplateId { get; set; }
		public IAchievement Template { get; set; }
		
		public bool IsFinished()
		{
			return Finished != null;
		}
		public ITask Task { get; set; }
    }
}
