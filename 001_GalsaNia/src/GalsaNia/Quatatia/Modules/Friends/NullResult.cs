/*
 * Result type with no members, so it carries no data.
 */
namespace GalsaNia.Quatatia.Modules.Friends
{
	public class NullResult
	{
		public NullResult () {}
	}
}
