/*
 * Holds the id and note text returned by a note update.
 */
namespace GalsaNia.Quatatia.Modules.Friends.Backend
{
	public class UpdateNoteResult
	{
		public UpdateNoteResult () {}

		public int Id { get; set; }
		public string Note { get; set; }
	}
}
