/*
 * Page of messages with offset, total, and whether the inbox is enabled.
 */
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Friends
{
	public class GetMessagesResult
	{
		public bool InboxEnabled;
		public int Offset;
		public int Total;
		public List<VOMessage> Data;
	}
}
