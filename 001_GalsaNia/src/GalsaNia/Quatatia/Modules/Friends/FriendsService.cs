/*
 * Client-side front for the server's "friends" service: each remote endpoint is an UpJsonCall
 * field bound to this service and a method name, and each wrapper method builds a request by
 * creating a message, letting the call fill it with arguments, and queuing it. Nothing is returned
 * directly; typed results and errors come back through the calls' OnComplete and OnError events,
 * which other classes subscribe to. The wrappers are virtual except the two internal ones, so
 * subclasses can replace how a request is sent.
 */
using System.Collections.Generic;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Friends.Backend;
using GalsaNia.Quatatia.WebServices;

namespace GalsaNia.Quatatia.Modules.Friends
{
	public class FriendsService : BaseService
	{
		/// <summary>
		/// Fields are public so listeners can attach to their OnComplete and OnError events;
		/// readonly keeps that subscription target fixed for the service's lifetime.
		/// </summary>
		public readonly UpJsonCall<ValidateInviteResult> validateInvite;
		public readonly UpJsonCall<bool> createInviteByUsername;
		public readonly UpJsonCall<SendInviteMailResult> sendInviteMail;
		public readonly UpJsonCall<AcceptInviteResult> acceptInvite;
		public readonly UpJsonCall<bool> declineInvite;
		public readonly UpJsonCall<UpdateNoteResult> updateNote;
		public readonly UpJsonCall<float> getStars;
		public readonly UpJsonCall<GetFriendsResult> getFriends;
		public readonly UpJsonCall<UpdateFriendNoteResult> updateFriendNote;
		public readonly UpJsonCall<JobDoneResult> guildJobDone;
		public readonly UpJsonCall<JobDoneResult> jobDone;
		public readonly UpJsonCall<bool> removeFriend;
		public readonly UpJsonCall<GetMessagesResult> getMessages;
		public readonly UpJsonCall<GetOutboxMessagesResult> getOutboxMessages;
		public readonly UpJsonCall<int> getUnreadMessageCount;
		public readonly UpJsonCall<VOMessage> getMessage;
		public readonly UpJsonCall<int> deleteMessage;
		public readonly UpJsonCall<int[]> deleteMessages;
		public readonly UpJsonCall<List<VOFriendStarLogEntry>> getFriendJobs;
		public readonly UpJsonCall<CreateMessageResult> createMessage;
		public readonly UpJsonCall<CreateMessageResult> createMultiMessage;
		public readonly UpJsonCall<GetFriendSuggestionsResult> getFriendSuggestions;

		/// <summary>
		/// The base receives the service name "friends" and each call gets this service plus its
		/// remote method name, so every call below addresses the friends service on the server.
		/// </summary>
		public FriendsService (IRemoteServices remoting) : base(remoting, "friends")
		{
			this.validateInvite = new UpJsonCall<ValidateInviteResult> (this, "validateInvite");
			this.createInviteByUsername = new UpJsonCall<bool> (this, "createInviteByUsername");
			this.sendInviteMail = new UpJsonCall<SendInviteMailResult> (this, "sendInviteMail");
			this.acceptInvite = new UpJsonCall<AcceptInviteResult> (this, "acceptInvite");
			this.declineInvite = new UpJsonCall<bool> (this, "declineInvite");
			this.getStars = new UpJsonCall<float> (this, "getStars");
			this.getFriends = new UpJsonCall<GetFriendsResult> (this, "getFriends");
			this.updateFriendNote = new UpJsonCall<UpdateFriendNoteResult> (this, "updateFriendNote");
			this.guildJobDone = new UpJsonCall<JobDoneResult> (this, "guildJobDone");
			this.jobDone = new UpJsonCall<JobDoneResult> (this, "jobDone");
			this.removeFriend = new UpJsonCall<bool> (this, "removeFriend");
			this.getMessages = new UpJsonCall<GetMessagesResult> (this, "getMessages");
			this.getOutboxMessages = new UpJsonCall<GetOutboxMessagesResult> (this, "getOutboxMessages");
			this.getUnreadMessageCount = new UpJsonCall<int> (this, "getUnreadMessageCount");
			this.getMessage = new UpJsonCall<VOMessage> (this, "getMessage");
			this.deleteMessage = new UpJsonCall<int> (this, "deleteMessage");
			this.deleteMessages = new UpJsonCall<int[]> (this, "deleteMessages");
			// The remote name differs from the field: getFriendJobs sends "getFriendJobsLog", so
			// searching for the field name will not find the endpoint string.
			this.getFriendJobs = new UpJsonCall<List<VOFriendStarLogEntry>> (this, "getFriendJobsLog");
			this.updateNote = new UpJsonCall<UpdateNoteResult> (this, "updateNote");
			this.createMessage = new UpJsonCall<CreateMessageResult> (this, "createMessage");
			this.createMultiMessage = new UpJsonCall<CreateMessageResult>(this, "createMultiMessage");
			this.getFriendSuggestions = new UpJsonCall<GetFriendSuggestionsResult>(this, "getFriendSuggestions");
		}
		/// <summary>
		/// Queues a request for one friend's job log; the list of star-log entries arrives later
		/// through getFriendJobs.OnComplete.
		/// </summary>
		public virtual void GetFriendJobs (int friendId)
		{
			// Every wrapper follows this order: a fresh message, PrepareMessage writes the call's
			// arguments into it, then QueueMessage sends it paired with the call. Preparing must
			// come first, since the queued message is the one prepared.
			var msg = RemoteServices.CreateMessage ();
			getFriendJobs.PrepareMessage (msg, friendId);
			RemoteServices.QueueMessage (getFriendJobs, msg);
		}
		/// <summary>
		/// Arguments go in the order count then offset; GetMessages and GetOutboxMessages use the
		/// same paging pair.
		/// </summary>
		public virtual void GetFriends (int count, int offset)
		{
			var msg = RemoteServices.CreateMessage ();
			getFriends.PrepareMessage (msg, count, offset);
			RemoteServices.QueueMessage (getFriends, msg);
		}
		public virtual void GetFriendSuggestions ()
		{
			var msg = RemoteServices.CreateMessage ();
			getFriendSuggestions.PrepareMessage (msg);
			RemoteServices.QueueMessage (getFriendSuggestions, msg);
		}
		public virtual void GetStars ()
		{
			var msg = RemoteServices.CreateMessage ();
			getStars.PrepareMessage (msg);
			RemoteServices.QueueMessage (getStars, msg);
		}

		/// <summary>
		/// Takes a user name; CreateInviteByUsername below sends the same single name argument to a
		/// different endpoint.
		/// </summary>
		public virtual void ValidateInvite (string name)
		{
			var msg = RemoteServices.CreateMessage ();
			validateInvite.PrepareMessage (msg, name);
			RemoteServices.QueueMessage (validateInvite, msg);
		}

		public virtual void CreateInviteByUsername (string name)
		{
			var msg = RemoteServices.CreateMessage ();
			createInviteByUsername.PrepareMessage (msg, name);
			RemoteServices.QueueMessage (createInviteByUsername, msg);
		}

		public virtual void RemoveFriend (int id)
		{
			var msg = RemoteServices.CreateMessage ();
			removeFriend.PrepareMessage (msg, id);
			RemoteServices.QueueMessage (removeFriend, msg);
		}

		/// <summary>
		/// Accept and decline both send only the invite id.
		/// </summary>
		public virtual void AcceptInvite ( int inviteId)
		{
			var msg = RemoteServices.CreateMessage ();
			acceptInvite.PrepareMessage (msg, inviteId);
			RemoteServices.QueueMessage (acceptInvite, msg);
		}

		public virtual void DeclineInvite ( int inviteId)
		{
			var msg = RemoteServices.CreateMessage ();
			declineInvite.PrepareMessage (msg, inviteId);
			RemoteServices.QueueMessage (declineInvite, msg);
		}

		public virtual void GetMessages (int count, int offset)
		{
			var msg = RemoteServices.CreateMessage ();
			getMessages.PrepareMessage (msg, count, offset);
			RemoteServices.QueueMessage (getMessages, msg);
		}

		public virtual void GetOutboxMessages (int count, int offset)
		{
			var msg = RemoteServices.CreateMessage ();
			getOutboxMessages.PrepareMessage (msg, count, offset);
			RemoteServices.QueueMessage (getOutboxMessages, msg);
		}

		/// <summary>
		/// Single recipient given as a string; CreateMultiMessage takes recipient ids as an int
		/// array, and both report through a CreateMessageResult.
		/// </summary>
		public virtual void CreateMessage (string recipient, string subject, string text)
		{
			var msg = RemoteServices.CreateMessage ();
			createMessage.PrepareMessage (msg, recipient, subject, text);
			RemoteServices.QueueMessage (createMessage, msg);
		}

		public virtual void CreateMultiMessage (int[] recipients, string subject, string text)
		{
			var msg = RemoteServices.CreateMessage ();
			createMultiMessage.PrepareMessage (msg, recipients, subject, text);
			RemoteServices.QueueMessage (createMultiMessage, msg);
		}

		public virtual void DeleteMessage (int messageId)
		{
			var msg = RemoteServices.CreateMessage ();
			deleteMessage.PrepareMessage (msg, messageId);
			RemoteServices.QueueMessage (deleteMessage, msg);
		}

		public virtual void GetMessage (int messageId)
		{
			var msg = RemoteServices.CreateMessage ();
			getMessage.PrepareMessage (msg, messageId);
			RemoteServices.QueueMessage (getMessage, msg);
		}

		public virtual void UpdateNote (int friendId, string note)
		{
			var msg = RemoteServices.CreateMessage ();
			updateNote.PrepareMessage (msg, friendId, note);
			RemoteServices.QueueMessage (updateNote, msg);
		}

		/// <summary>
		/// Sends four positional arguments: userId, two literal zeros, then jobDoneCount; their
		/// order must match what the remote jobDone expects.
		/// </summary>
		public virtual void JobDone (int userId, int jobDoneCount)
		{
			var msg = RemoteServices.CreateMessage ();
			jobDone.PrepareMessage (msg, userId, 0, 0, jobDoneCount);
			RemoteServices.QueueMessage (jobDone, msg);
		}
		
		/// <summary>
		/// Internal and not virtual, unlike the public wrappers, so it can be called only from this
		/// assembly and cannot be overridden.
		/// </summary>
		internal void DeleteMessages (int[] messageIds)
		{
			var msg = RemoteServices.CreateMessage ();
			deleteMessages.PrepareMessage (msg, messageIds);
			RemoteServices.QueueMessage (deleteMessages, msg);
		}

		/// <summary>
		/// Also internal and non-virtual; the count arrives as an int through
		/// getUnreadMessageCount.OnComplete.
		/// </summary>
		internal void GetUnreadMessageCount ()
		{
			var msg = RemoteServices.CreateMessage ();
			getUnreadMessageCount.PrepareMessage (msg);
			RemoteServices.QueueMessage (getUnreadMessageCount, msg);
		}
	}
}
