/*
 * Defines the three bus messages that report ignore-list outcomes: a page of ignored users with
 * its total and offset, whether adding an ignore succeeded, and whether removing one did. Each
 * copies its constructor arguments into fields and passes the sender to MessageBase.
 */
using GalsaNia.Core.Messages;
using System.Collections.Generic;

namespace GalsaNia.Assets.Quatatia.Modules.Friends.Messages
{
	public class IgnoredUserAddedMessage : MessageBase
	{
		public bool Success;
		string Reason;
		public IgnoredUserAddedMessage(object sender, bool success, string reason) : base(sender)
		{
			Success = success;
			Reason = reason;
		}
	}
	
	public class IgnoredUserChangedMessage : MessageBase
	{
		public IEnumerable<GalsaNia.Quatatia.Modules.Friends.IFriend> Users;
		public int Total;
		public int Offset;

		public IgnoredUserChangedMessage (object sender, IEnumerable<GalsaNia.Quatatia.Modules.Friends.IFriend> users, int total, int offset) : base (sender)
		{
			Users = users;
			Total = total;
			Offset = offset;
		}
	}
}
namespace GalsaNia.Assets.Quatatia.Modules.Friends.Ignore
{
	public class IgnoredUserRemovedMessage : GalsaNia.Core.Messages.MessageBase
	{
		public bool Removed;
		public IgnoredUserRemovedMessage(object sender, bool removed) : base(sender)
		{
			Removed = removed;
		}
	}
}
