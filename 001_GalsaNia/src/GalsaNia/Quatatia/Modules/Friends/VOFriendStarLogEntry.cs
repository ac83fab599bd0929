/*
 * One star log entry: jobs done, its date, and a player flag.
 */
using System;

namespace GalsaNia.Quatatia.Modules.Friends
{
	public class VOFriendStarLogEntry
	{
		public int jobs_done;
		public DateTime date;
		public bool jobs_done_player;
	}
}
