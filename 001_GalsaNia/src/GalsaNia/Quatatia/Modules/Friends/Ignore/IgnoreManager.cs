/*
 * Sits between IgnoreService and the message bus: public methods forward requests to the service,
 * and handlers attached during initialization turn each completed call into a bus message, while
 * errors are only logged. Handlers are attached in InitializeSelf and detached in
 * DeInitializeSelf, so this manager republishes nothing outside that window. A list page becomes
 * IgnoredUserChangedMessage, an add becomes IgnoredUserAddedMessage and a removal becomes
 * IgnoredUserRemovedMessage. Nothing is cached here; each result is published as received.
 */
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Utils;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Services;
using GalsaNia.Assets.Quatatia.Modules.Friends.Messages;
using GalsaNia.Assets.Quatatia.Modules.Friends.Ignore;
using System.Linq;

namespace GalsaNia.Quatatia.Modules.Friends.Ignore
{
	public class IgnoreManager : InitializableService
	{
		private IgnoreService _ignoreService;
		private GameConstants _gameConstants;

		public IgnoreManager (IMessageBus bus, IgnoreService ignoreService, GameConstants gameConstants) : base (bus)
		{
			_ignoreService = ignoreService;
			_gameConstants = gameConstants;
		}

		public override InitPriority Priority {
			get {
				return InitPriority.Middle;
			}
		}

		public override int PriorityNum {
			get {
				return 4;
			}
		}

		protected override void InitializeSelf ()
		{
			_ignoreService.getIgnoredUsers.OnComplete += getIgnoredUsers_OnComplete;
			_ignoreService.getIgnoredUsers.OnError += getIgnoredUsers_OnError;
			_ignoreService.ignoreByName.OnComplete += ignoreByName_OnComplete;
			_ignoreService.ignoreByName.OnError += ignoreByName_OnError;
			_ignoreService.removeIgnore.OnComplete += removeIgnore_OnComplete;
			_ignoreService.removeIgnore.OnError += removeIgnore_OnError;
		}

		/// <summary>
		/// Must remove exactly the handlers added in InitializeSelf; a missed one keeps the call's
		/// event referencing this manager, which would still publish after deinitialization.
		/// </summary>
		protected override void DeInitializeSelf ()
		{
			_ignoreService.getIgnoredUsers.OnComplete -= getIgnoredUsers_OnComplete;
			_ignoreService.getIgnoredUsers.OnError -= getIgnoredUsers_OnError;
			_ignoreService.ignoreByName.OnComplete -= ignoreByName_OnComplete;
			_ignoreService.ignoreByName.OnError -= ignoreByName_OnError;
			_ignoreService.removeIgnore.OnComplete -= removeIgnore_OnComplete;
			_ignoreService.removeIgnore.OnError -= removeIgnore_OnError;
		}

		/// <summary>
		/// Get ignored users
		/// </summary>
		public void getIgnores (int count, int offset)
		{
			_ignoreService.GetIgnoredUsers (count, offset);
		}

		private void getIgnoredUsers_OnComplete (GetIgnoredUsersResult result)
		{
			// Cast is deferred, so each element is converted to IFriend only when a subscriber
			// enumerates Users; a null data list throws before anything is published.
			_bus.Publish (new IgnoredUserChangedMessage (this, result.data.Cast<IFriend>(), result.total, result.offset));
		}

		private void getIgnoredUsers_OnError (WebError obj)
		{
			// Failures only log; no message is published, so listeners waiting for a new page
			// receive nothing.
			Logger.Log ("[Ignore]GetIgnoredUsers failed: " + obj.message, LogLevel.Error);
		}

		/// <summary>
		/// Create an ignored by username
		/// </summary>
		/// <param name="userName">User name.</param>
		/// <param name="reason">Reason.</param>
		public void createIgnoreByUsername (string userName, string reason)
		{
			_ignoreService.IgnoreUser (userName, reason);
		}

		private void ignoreByName_OnComplete (IgnoreUserByNameResult result)
		{
			_bus.Publish (new IgnoredUserAddedMessage (this, result.success, result.reason));
		}

		private void ignoreByName_OnError (WebError obj)
		{
			Logger.Log ("[Ignore]IgnoreByName failed: " + obj.message, LogLevel.Error);
		}

		/// <summary>
		/// Remove ignore from an user
		/// </summary>
		/// <param name="userid">Userid.</param>
		public void removeIgnore (int userid)
		{
			_ignoreService.UnIgnoreUser (userid);
		}

		private void removeIgnore_OnComplete (bool removed)
		{
			_bus.Publish (new IgnoredUserRemovedMessage (this, removed));
		}

		private void removeIgnore_OnError (WebError obj)
		{
			Logger.Log ("[Ignore]RemoveIgnore failed: " + obj.message, LogLevel.Error);
		}

		public void RefreshIgnores ()
		{
			// Asks for up to max_friend_amount entries starting at offset 0, so the whole list
			// arrives as one page when it is no longer than that limit.
			_ignoreService.GetIgnoredUsers ((int)Const.Get ("max_friend_amount"), 0);
		}
	}
}
