/*
 * Payment response for completing one friend's jobs; Data holds XpPerJob and the granted XP, read
 * from the JSON key granted_xp.
 */
using GalsaNia.Quatatia.User;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Friends.Payment
{
	public class CompleteFriendJobsResponse : GalsaNia.Quatatia.Payment.PaymentResponse
	{
		public CompleteFriendJobsResponse ()
		{
		}

		public CompleteFriendJobsData Data { get; set; }
	}

	public class CompleteFriendJobsData
	{
		public CompleteFriendJobsData ()
		{
		}

		public int XpPerJob { get; set; }

		[JsonProperty("granted_xp")]
		public ReceivedXp GrantedXp { get; set; }

	}
}
