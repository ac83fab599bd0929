/*
 * Response to evaluating a user story sub-task, read by Newtonsoft.Json. Properties with
 * JsonProperty bind to the named keys. Completed and Progress have no attribute, so they bind by
 * their own member names, and the public RewardData field binds to "rewards".
 */
using System;
using Newtonsoft.Json;
using GalsaNia.Quatatia.Modules.Rewards.DataTransfer;
using GalsaNia.Quatatia.User;

namespace GalsaNia.Quatatia.Modules.StoryTasks.DataTransfer
{
	public class EvaluateUserStorySubTaskResponse
	{
		[JsonProperty("sub_task_done")]
		public bool SubTaskDone {
			get;
			set;
		}

		[JsonProperty("user_story_sub_task_id")]
		public int UserStorySubTaskId {
			get;
			set;
		}

        public DateTime Completed
        {
            get;
            set;
        }

		[JsonProperty("story_task_id")]
		public int StoryTaskId {
			get;
			set;
		}

		[JsonProperty("story_task_done")]
		public bool StoryTaskDone {
			get;
			set;
		}

		[JsonProperty("granted_xp")]
		public ReceivedXp GrantedXp {
			get;
			set;
		}

        [JsonProperty("rewards")]
		public RewardDataResponse RewardData;

        public float Progress
        {
            get;
            set;
        }
    }
}
