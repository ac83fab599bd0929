/*
 * Suggested friend with id and level; name and avatar id come from the username and avatar_id JSON
 * keys.
 */
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Friends
{
	public class VOFriendSuggestion
	{
		public VOFriendSuggestion () {}

		public int Id { get; set; }

		[JsonProperty("username")]
		public string Name { get; set; }
		public int Level { get; set; }

		[JsonProperty("avatar_id")]
		public int AvatarId { get; set; }
	}
}
