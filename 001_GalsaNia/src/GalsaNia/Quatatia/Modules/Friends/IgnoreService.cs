/*
 * Wraps the server's "ignore" service in three UpJsonCall endpoints, each queued by a matching
 * method that creates a message, fills it with arguments and queues it; results arrive through
 * each call's OnComplete or OnError, which IgnoreManager subscribes to.
 */
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.WebServices;

namespace GalsaNia.Quatatia.Modules.Friends
{
	public class IgnoreService : BaseService
	{
		public readonly UpJsonCall<Ignore.GetIgnoredUsersResult> getIgnoredUsers;
		public readonly UpJsonCall<Ignore.IgnoreUserByNameResult> ignoreByName;
		public readonly UpJsonCall<bool> removeIgnore;

		public IgnoreService (IRemoteServices remoting) : base(remoting, "ignore")
		{
			this.getIgnoredUsers = new UpJsonCall<Ignore.GetIgnoredUsersResult> (this, "getIgnores");
			// Field and endpoint names differ: ignoreByName calls "createIgnoreByUsername" and
			// getIgnoredUsers calls "getIgnores".
			this.ignoreByName = new UpJsonCall<Ignore.IgnoreUserByNameResult> (this, "createIgnoreByUsername");
			this.removeIgnore = new UpJsonCall<bool> (this, "removeIgnore");
		}

		/// <summary>
		/// Ignore user by username
		/// </summary>
		/// <param name="userName">User name.</param>
		/// <param name="reason">Reason.</param>
		public void IgnoreUser (string userName, string reason)
		{
			var msg = RemoteServices.CreateMessage ();
			ignoreByName.PrepareMessage (msg, userName, reason);
			RemoteServices.QueueMessage (ignoreByName, msg);
		}

		/// <summary>
		/// Unignore user
		/// </summary>
		/// <param name="userId">User identifier.</param>
		public void UnIgnoreUser (int userId)
		{
			var msg = RemoteServices.CreateMessage ();
			removeIgnore.PrepareMessage (msg, userId);
			RemoteServices.QueueMessage (removeIgnore, msg);
		}

		/// <summary>
		/// Get my ignored users
		/// </summary>
		public void GetIgnoredUsers (int count, int offset)
		{
			var msg = RemoteServices.CreateMessage ();
			// Arguments are sent as count first, then offset.
			getIgnoredUsers.PrepareMessage (msg, count, offset);
			RemoteServices.QueueMessage (getIgnoredUsers, msg);
		}
	}
}
