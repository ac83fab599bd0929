/*
 * Holds one page of ignored users returned by the getIgnores call, with total and offset.
 */
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Friends.Ignore
{
	public class GetIgnoredUsersResult
	{
		public List<VOFriend> data;
		public int total;
		public int offset;

		public GetIgnoredUsersResult ()
		{
		}
	}
}
