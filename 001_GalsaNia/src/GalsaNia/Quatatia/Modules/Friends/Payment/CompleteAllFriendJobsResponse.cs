/*
 * Payment response for completing all friend jobs; its Data holds the stars and the granted XP,
 * read from the JSON key granted_xp.
 */
using GalsaNia.Quatatia.User;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Friends.Payment
{
	public class CompleteAllFriendJobsResponse : GalsaNia.Quatatia.Payment.PaymentResponse
	{
		public CompleteAllFriendJobsResponse ()
		{
		}

		public CompleteAllFriendsData Data { get; set; }

	}

	public class CompleteAllFriendsData
	{
		public CompleteAllFriendsData ()
		{
		}

		public int Stars { get; set; }

		[JsonProperty("granted_xp")]
		public ReceivedXp GrantedXp { get; set; }

	}
}
