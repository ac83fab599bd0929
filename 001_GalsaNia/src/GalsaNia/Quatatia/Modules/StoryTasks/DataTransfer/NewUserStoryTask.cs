/*
 * A newly created user story task: the story task id together with the user's sub-task records.
 */
using Newtonsoft.Json;
using System.Collections.Generic;


namespace GalsaNia.Quatatia.Modules.StoryTasks.DataTransfer
{
	public class NewUserStoryTask
	{
		[JsonProperty("story_task_id")]
		public int StoryTaskId;

		[JsonProperty("sub_tasks")]
		public List<VOUserStorySubTask> UserSubTasks;
	}
}
