/*
 * Page of outbox messages with offset, total and the entries.
 */
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Friends
{
	public class GetOutboxMessagesResult
	{
		public int Offset;
		public int Total;
		public List<VOMessage> Data;
	}
}
