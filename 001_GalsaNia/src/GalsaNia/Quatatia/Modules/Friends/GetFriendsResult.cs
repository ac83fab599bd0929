/*
 * Page of friends with offset, total and a friend_jobs count.
 */
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Friends
{
	public class GetFriendsResult
	{
		public int offset;
		public int total;
		public int friend_jobs;
		public List<VOFriend> data;
	}
}
