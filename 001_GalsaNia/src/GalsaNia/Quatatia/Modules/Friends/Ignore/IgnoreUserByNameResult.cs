/*
 * Result of an ignore-by-name call: whether it succeeded and the returned reason.
 */
namespace GalsaNia.Quatatia.Modules.Friends.Ignore
{
	public class IgnoreUserByNameResult
	{
		public IgnoreUserByNameResult ()
		{
		}

		public bool success{ get; set; }

		public string reason{ get; set; }
	}



}
