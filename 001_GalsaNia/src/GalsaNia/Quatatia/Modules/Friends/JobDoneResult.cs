/*
 * Open and done job counts plus granted experience after a job, read by Newtonsoft.Json from the
 * snake_case keys given in the attributes.
 */
using Newtonsoft.Json;
using GalsaNia.Quatatia.User;

namespace GalsaNia.Quatatia.Modules.Friends
{
	public class JobDoneResult
	{
		public JobDoneResult () {}

		[JsonProperty("jobs_open")]
		public int JobsOpen
		{
			get;
			set;
		}

		[JsonProperty("jobs_done")]
		public int JobsDone
		{
			get;
			set;
		}

		[JsonProperty("granted_xp")]
		public ReceivedXp GrantedXp
		{
			get;
			set;
		}
	}
}
