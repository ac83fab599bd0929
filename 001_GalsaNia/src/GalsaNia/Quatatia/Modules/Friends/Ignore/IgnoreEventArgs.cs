/*
 * Event arguments for an ignore-list page or outcome; the second constructor copies offset, total
 * and the same data list reference from a GetIgnoredUsersResult, leaving success and reason at
 * their defaults.
 */
using System;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Friends.Ignore
{
	public class IgnoreEventArgs : EventArgs
	{
		public IgnoreEventArgs ()
		{
		}
		public IgnoreEventArgs (GetIgnoredUsersResult result)
		{
			offset = result.offset;
			total = result.total;
			data = result.data;
		}
		public bool success{ get; set; }

		public int offset{ get; set; }

		public int total{ get; set; }

		public List<VOFriend> data{ get; set; }

		public string reason{ get; set; }
	}

	
}
