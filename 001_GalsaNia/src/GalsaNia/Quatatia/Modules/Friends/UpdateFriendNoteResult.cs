/*
 * Holds the id and note returned by a friend note update.
 */
namespace GalsaNia.Quatatia.Modules.Friends
{
	public class UpdateFriendNoteResult
	{
		public int id;
		public string note;
	}
}
