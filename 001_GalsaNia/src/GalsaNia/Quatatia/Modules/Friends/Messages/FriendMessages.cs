/*
 * Declares the bus messages the friends module publishes: plain signals for invites, note changes
 * and removals, and carriers for created, deleted, received and listed friend messages, unread
 * counts, star-log entries, friend pages and star totals. Each passes the sender to MessageBase
 * and stores its other arguments unchanged; list payloads keep the given IEnumerable or array
 * reference rather than a copy.
 */
using GalsaNia.Core.Messages;
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Friends.Backend;

namespace GalsaNia.Quatatia.Modules.Friends.Messages
{
	public class FriendInvitedMessage : MessageBase
	{
		public FriendInvitedMessage (object sender) : base (sender)
		{
		}
	}

	public class FriendMessageCreatedMessage : MessageBase
	{
		public CreateMessageResult Result { get; private set; }

		public FriendMessageCreatedMessage (object sender, CreateMessageResult result) : base (sender)
		{
			Result = result;
		}
	}

	/// <summary>
	/// Has only a sender constructor; MessageId or MessageIds must be set afterwards through their
	/// public setters, for a single or a batch delete.
	/// </summary>
	public class FriendMessageDeletedMessage : MessageBase
	{
		public int MessageId { get; set; }

		public int[] MessageIds { get; set; }

		public FriendMessageDeletedMessage (object sender) : base (sender)
		{
		}
	}

	public class FriendMessageReceivedMessage : MessageBase
	{
		public IFriendMessage Message { get; private set; }

		public FriendMessageReceivedMessage (object sender, IFriendMessage message) : base (sender)
		{
			Message = message;
		}
	}

	/// <summary>
	/// Type tells which box the page came from; Offset and Total place the Messages page within the
	/// full box.
	/// </summary>
	public class FriendMessagesChangedMessage : MessageBase
	{
		public IEnumerable<IFriendMessage> Messages { get; private set; }

		public MessageBoxType Type { get; private set; }
		public int Offset { get; set; }
		public int Total { get; set; }

		public FriendMessagesChangedMessage (object sender, IEnumerable<IFriendMessage> messages, MessageBoxType type, int offset, int total) : base (sender)
		{
			Messages = messages;
			Type = type;
			Offset = offset;
			Total = total;
		}
	}

	public class FriendMessagesCountedMessage : MessageBase
	{
		public int Count;

		public FriendMessagesCountedMessage (object sender, int count) : base (sender)
		{
			Count = count;
		}
	}

	public class FriendNoteChangedMessage : MessageBase
	{
		public FriendNoteChangedMessage (object sender) : base (sender)
		{
		}
	}

	public class FriendRemovedMessage : MessageBase
	{
		public FriendRemovedMessage (object sender) : base (sender)
		{
		}
	}

	public class FriendStarLogEntriesChangedMessage : MessageBase
	{
		public VOFriendStarLogEntry[] Entries;

		public FriendStarLogEntriesChangedMessage (object sender, VOFriendStarLogEntry[] entries) : base (sender)
		{
			Entries = entries;
		}
	}

	/// <summary>
	/// Total and HandleAllFriendsCount are stored as given; this class does not relate them to the
	/// length of Friends.
	/// </summary>
	public class FriendsChangedMessage : MessageBase
	{
		public IEnumerable<IFriend> Friends { get; private set; }

		public int Total { get; private set; }

		public int HandleAllFriendsCount { get; private set; }

		public FriendsChangedMessage (object sender, IEnumerable<IFriend> friends, int total, int handleAllFriendsCount) : base (sender)
		{
			Friends = friends;
			Total = total;
			HandleAllFriendsCount = handleAllFriendsCount;
		}
	}

	public class StarsChangedMessage : MessageBase
	{
		public float Stars { get; private set; }

		public StarsChangedMessage (object sender, float stars) : base (sender)
		{
			Stars = stars;
		}
	}
}
