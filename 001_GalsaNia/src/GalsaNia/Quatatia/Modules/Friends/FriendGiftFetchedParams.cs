/*
 * Carries one integer card value for a fetched friend gift.
 */
namespace GalsaNia.Quatatia.Modules.Friends
{
	public class FriendGiftFetchedParams
	{
		public FriendGiftFetchedParams () {}

		public int card { get; set; }
	}
}
