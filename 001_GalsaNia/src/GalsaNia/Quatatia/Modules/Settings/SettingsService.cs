/*
 * Wraps remote calls in the "user" service group for account and preference changes. Each public
 * call field is a typed UpJsonCall bound to this service under a remote method name. Each public
 * method creates a WebMessage, lets the matching call fill in the arguments and hands it to
 * RemoteServices.QueueMessage, then returns. Results therefore arrive later, through the call's
 * OnComplete and OnError events, which callers such as SettingsManager subscribe to.
 */
using System;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.WebServices;
using GalsaNia.Quatatia.Modules.Settings.DataTransfer;

namespace GalsaNia.Quatatia.Modules.Settings
{
	public class SettingsService : BaseService
	{

		#region Attributes

		/// <summary>
		/// The type argument is the result type given to completion handlers: changeEmail yields a
		/// ChangeEmailResponse, and changePassword, deleteAccount and changeFriendFeatureEnabled
		/// yield a bool.
		/// </summary>
		public readonly UpJsonCall<ChangeEmailResponse> changeEmail;
		public readonly UpJsonCall<object> changeEmailAlternative;
		public readonly UpJsonCall<bool> changePassword;
		public readonly UpJsonCall<object> changeUsername;
		public readonly UpJsonCall<bool> deleteAccount;
        public readonly UpJsonCall<object> changeAvatar;
		public readonly UpJsonCall<object> resendVerificationEmail;
		public readonly UpJsonCall<object> changeGraphicAnimationsDisabled;
		public readonly UpJsonCall<object> changeGraphicVisitorCap;
		public readonly UpJsonCall<object> changePopupNotificationFilter;
		public readonly UpJsonCall<bool> changeInvite;
		public readonly UpJsonCall<bool> changeFriendFeatureEnabled;
		public readonly UpJsonCall<bool> changeSound;
		public readonly UpJsonCall<bool> changePublicNPC;
        public readonly UpJsonCall<bool> changeNoAutoAcre;
        public readonly UpJsonCall<bool> changeAutoDeleteAcre;

		#endregion
		#region Constructors
		/// <summary>
		/// Every call below is created against this instance, so all of them share the remoting
		/// passed in and the "user" name given to the base.
		/// </summary>
		public SettingsService(IRemoteServices remoting) : base(remoting, "user")
		{
			changeEmail = new UpJsonCall<ChangeEmailResponse>(this, "changeEmail");
			changePassword = new UpJsonCall<bool>(this, "changePassword");
			deleteAccount = new UpJsonCall<bool>(this, "deleteAccount");

			changeGraphicAnimationsDisabled = new UpJsonCall<object>(this, "changeGraphicAnimationsDisabled");
			changeGraphicVisitorCap = new UpJsonCall<object>(this, "changeGraphicVisitorCap");
			changePopupNotificationFilter = new UpJsonCall<object>(this, "changePopupNotificationFilter");
            changeAvatar = new UpJsonCall<object>(this, "changeAvatar");
			changeInvite = new UpJsonCall<bool>(this, "changeInvite");

			changeSound = new UpJsonCall<bool>(this, "changeSound");

			changePublicNPC = new UpJsonCall<bool>(this, "changePublicNPC");

			changeFriendFeatureEnabled = new UpJsonCall<bool>(this, "changeFriendFeatureEnabled");
            changeNoAutoAcre = new UpJsonCall<bool>(this, "changeNoAutoAcre");
            changeAutoDeleteAcre = new UpJsonCall<bool>(this, "changeAutoDeleteAcre");
		}
		#endregion

		#region Public functions
        /// <summary>
        /// The Change methods are virtual, so a subclass can replace how a request is built or
        /// queued. Each method follows the same order: create the message, prepare it with the
        /// call's arguments, queue it.
        /// </summary>
        public virtual void ChangeNoAutoAcre(Boolean enabled)
        {
            WebMessage message = RemoteServices.CreateMessage();
            changeNoAutoAcre.PrepareMessage(message, enabled);
            RemoteServices.QueueMessage(changeNoAutoAcre, message);
        }
        public virtual void ChangeAutoDeleteAcre(Boolean enabled)
        {
            WebMessage message = RemoteServices.CreateMessage();
            changeAutoDeleteAcre.PrepareMessage(message, enabled);
            RemoteServices.QueueMessage(changeAutoDeleteAcre, message);
        }
		public virtual void ChangePublicNPC(Boolean enabled)
		{
			WebMessage message = RemoteServices.CreateMessage();
			changePublicNPC.PrepareMessage(message, enabled);
			RemoteServices.QueueMessage(changePublicNPC, message);
		}
		public virtual void ChangeSound(Boolean enabled)
		{
			WebMessage message = RemoteServices.CreateMessage();
			changeSound.PrepareMessage(message, enabled);
			RemoteServices.QueueMessage(changeSound, message);
		}

		public virtual void ChangeEmail(string newMail, string password)
		{
			WebMessage message = RemoteServices.CreateMessage();
			// The argument order is password first, then the new address, the reverse of this
			// method's parameters; keep this order when changing the call.
			changeEmail.PrepareMessage(message, password, newMail);
			RemoteServices.QueueMessage(changeEmail, message);
		}

		public virtual void ChangePassword(string oldPassword, string newPassword)
		{
			WebMessage message = RemoteServices.CreateMessage();
			// The old password is sent before the new one, in the same order as the parameters.
			changePassword.PrepareMessage(message, oldPassword, newPassword);
			RemoteServices.QueueMessage(changePassword, message);
		}

		public virtual void DeleteAccount(string password)
		{
			WebMessage message = RemoteServices.CreateMessage();
			deleteAccount.PrepareMessage(message, password);
			RemoteServices.QueueMessage(deleteAccount, message);
		}

		public virtual void ChangeAnimations(bool enabled)
		{
			WebMessage message = RemoteServices.CreateMessage();
			// The remote call takes a "disabled" flag, so the value is inverted. Because
			// SettingsManager passes the inverse of AnimationsDisabled, the value sent ends up
			// equal to AnimationsDisabled.
			changeGraphicAnimationsDisabled.PrepareMessage(message, !enabled);
			RemoteServices.QueueMessage(changeGraphicAnimationsDisabled, message);
		}

		public virtual void ChangeInvite(bool enabled)
		{
			WebMessage message = RemoteServices.CreateMessage();
			changeInvite.PrepareMessage(message, enabled);
			RemoteServices.QueueMessage(changeInvite, message);
		}


		public virtual void ChangeVisitorCap(int capLevel)
		{
			WebMessage message = RemoteServices.CreateMessage();
			// The cap level arrives as an int; SettingsManager casts its enum level before
			// calling.
			changeGraphicVisitorCap.PrepareMessage(message, capLevel);
			RemoteServices.QueueMessage(changeGraphicVisitorCap, message);
		}

		public virtual void ChangePopupFilter(int filter)
		{
			WebMessage message = RemoteServices.CreateMessage();
			changePopupNotificationFilter.PrepareMessage(message, filter);
			RemoteServices.QueueMessage(changePopupNotificationFilter, message);
		}


        public virtual void ChangeAvatar(int cardId)
        {
            WebMessage message = RemoteServices.CreateMessage();
            changeAvatar.PrepareMessage(message, cardId);
            RemoteServices.QueueMessage(changeAvatar, message);
        }

		public virtual void ChangeFriendFeatureEnabled(bool enabled)
		{
			WebMessage message = RemoteServices.CreateMessage();
			// Only the request is queued. Any local flag is updated by SettingsManager when this
			// call completes.
			changeFriendFeatureEnabled.PrepareMessage(message, enabled);
			RemoteServices.QueueMessage(changeFriendFeatureEnabled, message);
		}
		#endregion
	}
}
