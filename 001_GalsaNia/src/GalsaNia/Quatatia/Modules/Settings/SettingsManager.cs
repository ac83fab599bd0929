/*
 * Forwards account and preference changes to the settings service and turns the service's
 * completion and error callbacks into localized popups and bus messages. InitializeSelf hooks
 * handlers onto the completion and error events of the email, password, account-deletion and
 * friend-feature calls, and DeInitializeSelf removes those eight handlers again. Requests made
 * while the handlers are not attached still reach the service, but their results get no reaction
 * here. The Settings property is the shared state: SaveSettings replaces it, while ChangeAvatar
 * and the email and friend-feature callbacks change it in place, so Settings must be non-null
 * before those run.
 */
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Settings.DataTransfer;
using GalsaNia.Quatatia.Modules.Settings.Messages;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using Logger = GalsaNia.Core.Utils.Logger;
using GalsaNia.Core.WebServices;

namespace GalsaNia.Quatatia.Modules.Settings
{
    public class SettingsManager : InitializableService, ISettingsManager
    {
        SettingsService _service;

        ILocalization _loca;

        public SettingsManager(SettingsService service, IMessageBus bus, ILocalization loca)
            : base(bus)
        {
            _service = service;
            _loca = loca;

        }

        #region Public functionality

        public ISettings Settings {get;set;}

        #endregion

        #region Initialization
        protected override void DeInitializeSelf()
        {
            _service.changeEmail.OnComplete -= changeEmail_OnComplete;
			_service.changeEmail.OnError -= changeEmail_OnError;
			_service.changePassword.OnComplete -= changePassword_OnComplete;
			_service.changePassword.OnError -= changePassword_OnError;
			_service.deleteAccount.OnComplete -= deleteAccount_OnComplete;
			_service.deleteAccount.OnError -= deleteAccount_OnError;
			_service.changeFriendFeatureEnabled.OnComplete -= changeFriendFeatureEnabled_OnComplete;
			_service.changeFriendFeatureEnabled.OnError -= changeFriendFeatureEnabled_OnError;

        }

        protected override void InitializeSelf()
        {
            _service.changeEmail.OnComplete += changeEmail_OnComplete;
			_service.changeEmail.OnError += changeEmail_OnError;
			_service.changePassword.OnComplete += changePassword_OnComplete;
			_service.changePassword.OnError += changePassword_OnError;
			_service.deleteAccount.OnComplete += deleteAccount_OnComplete;
			_service.deleteAccount.OnError += deleteAccount_OnError;
			_service.changeFriendFeatureEnabled.OnComplete += changeFriendFeatureEnabled_OnComplete;
			_service.changeFriendFeatureEnabled.OnError += changeFriendFeatureEnabled_OnError;
		
			// The flag is set only after every handler is attached, so anything that waits for
			// initialization also sees the callbacks wired.
			IsInitializedSelf = true;
        }

        #endregion

		#region Backend Calls
		public void ChangeEmail(string newMail, string password)
		{
			_service.ChangeEmail(newMail, password);
		}

		public void ChangePassword(string oldPassword, string newPassword)
		{
			_service.ChangePassword(oldPassword, newPassword);
		}

		public void DeleteAccount(string password)
		{
			_service.DeleteAccount(password);
		}

		public void ChangeFriendFeatureEnabled(bool value)
		{
			_service.ChangeFriendFeatureEnabled(value);
		}
		#endregion

		#region Save Settings
		/// <summary>
		/// Queues one separate backend request per preference and does not wait for any result. The
		/// new settings object is stored and announced at once, even if a request later fails.
		/// </summary>
		public void SaveSettings(ISettings settings)
        {
			Settings = settings;


            _service.ChangeVisitorCap((int)settings.VisitorCapLevel);
            // The flag is inverted twice: here into "enabled" and again inside ChangeAnimations.
            // The value sent equals AnimationsDisabled, so true here sends true.
            _service.ChangeAnimations(!settings.AnimationsDisabled);
            _service.ChangePopupFilter((int)settings.PopupNotificationFilterLevel);
            _service.ChangeInvite(settings.AllowFriendRequests);
            _service.ChangeSound(settings.SoundEnabled);
			_service.ChangePublicNPC(settings.HideSpecialNPCPublic);
            _service.ChangeAutoDeleteAcre(settings.AutoDeleteAcre);
            _service.ChangeNoAutoAcre(settings.NoAutoAcre);
			// The message is published before any backend request has completed, so listeners see
			// the values that were requested, not confirmed ones.
			_bus.Publish(new SettingsChangedMessage(this, Settings));
		}

        /// <summary>
        /// The local avatar id is updated right after the request is queued, without waiting for a
        /// reply; a null Settings throws here after the request has already been queued.
        /// </summary>
        public void ChangeAvatar(int cardId)
        {
            _service.ChangeAvatar(cardId);
            Settings.AvatarId = cardId;
        }
        #endregion

        #region rpc-callbacks

        void changeEmail_OnComplete(ChangeEmailResponse response)
        {
			// On success the email from the server's response is stored, not the value that was
			// typed in, and the change is announced.
			if (response.Result)
			{
				Settings.Email = response.Email;
				_bus.Publish(new SettingsChangedMessage(this, Settings));
			}
			else
			{
				_bus.Publish<ShowPopupMessage>(new ShowErrorMessage(this,_loca.GetString("popup_change_email_fail"), _loca.GetString("popup_change_email_title")));
			}
        }

		void changePassword_OnComplete(bool success)
		{
			if (success)
			{
				_bus.Publish<ShowPopupMessage>(new ShowTextMessage(this,_loca.GetString("popup_change_password_success_text"), _loca.GetString("popup_change_password_success_title"), "success"));
			}
			else
			{
				_bus.Publish<ShowPopupMessage>(new ShowErrorMessage(this,_loca.GetString("popup_change_password_fail"), _loca.GetString("popup_change_password_title")));
			}
		}


		void deleteAccount_OnComplete(bool success)
		{
			if (success)
			{
				// The success popup's OK button is wired to OnDeleteConfirmed, so confirming it
				// ends the application.
				_bus.Publish<ShowPopupMessage>(new ShowTextMessage(this, _loca.GetString("popup_delete_account_success_text"), _loca.GetString("popup_delete_account_success_title"), "success", new[] { new NotificationButton(_loca.GetString("alert_button_ok"), OnDeleteConfirmed) }));
			}
			else
			{
				_bus.Publish<ShowPopupMessage>(new ShowErrorMessage(this, _loca.GetString("popup_delete_account_fail")));
			}
		}

		void changeFriendFeatureEnabled_OnComplete(bool success)
		{
			if (success)
			{
                _bus.Publish<ShowPopupMessage>(new ShowTextMessage(this, _loca.GetString("popup_change_friend_feature_success_text"), _loca.GetString("popup_change_friend_feature_success_title"), "success"));
				// This flips the stored flag instead of storing the requested value. The local
				// state matches the server only when each request asks for the opposite of the
				// current flag.
				Settings.FriendFeatureEnabled = !Settings.FriendFeatureEnabled;
			}
			else
			{
				_bus.Publish<ShowPopupMessage>(new ShowErrorMessage(this, _loca.GetString("popup_change_friend_feature_fail"), _loca.GetString("popup_change_friend_feature_success_title")));
			}
		}

		/// <summary>
		/// The notification argument is ignored; the only effect is to quit the Unity application.
		/// </summary>
		void OnDeleteConfirmed(INotification not)
		{
			Application.Quit();
		}
		#endregion

		#region Error handling
		/// <summary>
		/// Each transport-level error is logged at ERROR level with the web error's message, then
		/// shown as an untitled error popup.
		/// </summary>
		void changeFriendFeatureEnabled_OnError(WebError error)
		{
			Logger.Log("[Settings]Change Password failed: " + error.message, LogLevel.ERROR);
			_bus.Publish<ShowPopupMessage>(new ShowErrorMessage(this, _loca.GetString("popup_change_friend_feature_fail")));
        }

		void changeEmail_OnError(WebError error)
		{
			Logger.Log("[Settings]Change Email failed: " + error.message, LogLevel.ERROR);
			_bus.Publish<ShowPopupMessage>(new ShowErrorMessage(this, _loca.GetString("popup_change_email_fail")));
		}

		void changePassword_OnError(WebError error)
		{
			Logger.Log("[Settings]Change Password failed: " + error.message, LogLevel.ERROR);
			_bus.Publish<ShowPopupMessage>(new ShowErrorMessage(this, _loca.GetString("popup_change_password_fail")));
		}


		void deleteAccount_OnError(WebError error)
		{
			Logger.Log("[Settings]Delete account failed: " + error.message, LogLevel.ERROR);
			_bus.Publish<ShowPopupMessage>(new ShowErrorMessage(this, _loca.GetString("popup_delete_account_fail")));
		}
		#endregion
	}

}
