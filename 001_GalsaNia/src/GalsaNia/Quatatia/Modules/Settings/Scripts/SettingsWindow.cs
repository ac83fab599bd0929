/*
 * Runs the settings window: it lists avatars 1 to 13 in a swipe list, shows the user id and game
 * version, and opens popups for email, password, account deletion, game settings and account
 * switching. Services are fetched in registerServices, the avatar list is built in OnAwake, and
 * Init reads the settings and current avatar. Avatar picks only change _selectedAvatarId until
 * DeInit sends the choice. Popup buttons carry callbacks that receive the closed popup and pass
 * its field values to the settings manager.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Settings.Messages;
using GalsaNia.Quatatia.Modules.Tutorial;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;

using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Settings.Scripts
{
	public class SettingsWindow : BaseWindow
	{
		/// <summary>
		/// LoadAvatars builds ids 1 through this value, inclusive.
		/// </summary>
		private const int MAX_AVATARS_NUMBER = 13;

		public Text UserId;
		public Text GameVersion;
		public SwipeListConfig SwipeListConfig;
		/// <summary>
		/// Maps each avatar id, or null for an unused slot, onto a pooled AvatarViewModel through
		/// the three delegates set in OnAwake.
		/// </summary>
		private SwipeListContentProvider<AvatarViewModel, int?> _pageContentProvider;

		private ISettingsManager _settingsManager;
		private ISettings _settings;
		private ILocalization _loca;
		private IUserManager _userManager;
		private IUser _user;
		private ICardManager _cards;
		/// <summary>
		/// _oldAvatarId keeps the id read in Init; DeInit compares it with the current pick to
		/// decide whether to send a change.
		/// </summary>
		private int _selectedAvatarId;
		private int _oldAvatarId;

		public ToggleGroup AvatarToggleGroup;

		public override void OnAwake()
		{
			base.OnAwake();

			// Built only once, so a later OnAwake reuses the same provider and delegates.
			if (this._pageContentProvider == null)
			{
				this._pageContentProvider = new SwipeListContentProvider<AvatarViewModel, int?>(SwipeListConfig)
				{
					UpdateDelegate = UpdateCard,
					ResetDelegate = ResetCard,
					AddDelegate = AddCard
				};
			}

			// LoadAvatars dereferences _cards, so registerServices must already have run by this
			// point.
			LoadAvatars();
		}

		protected override void Init()
		{
			base.Init();

			_settings = _settingsManager.Settings;
			_user = _userManager.User;

			AddSubscribtionForCleanup(_bus.Subscribe<SettingsChangedMessage>(OnSettingsChanged));
			
			if (UserId != null)
			{
				// Appending string.Empty turns the numeric id into the string the placeholder
				// needs.
				UserId.text = _loca.GetString("settings_user_id", "userID", _user.Id + string.Empty);
			}
			
			if (GameVersion != null)
			{
				GameVersion.text = _loca.GetString("settings_game_version", "version", Bootstrap.GameVersion.ToString());
			}

			// Both start equal, so DeInit sends nothing unless a different avatar is picked.
			_oldAvatarId = _settings.AvatarId;
			_selectedAvatarId = _oldAvatarId;
			SelectCurrentAvatar();
		}

		protected override void DeInit()
		{
			base.DeInit();
			
			// Only the last pick is sent, once, when the window closes; picking other avatars and
			// then the original again sends nothing.
			if (_oldAvatarId != _selectedAvatarId)
			{
				_settingsManager.ChangeAvatar(_selectedAvatarId);
			}
		}

		private void LoadAvatars()
		{
			var cards = _cards.GetCards();
			var avatars = new System.Collections.Generic.List<int?>();

			// Runs for i = 1 to 13, giving 13 entries.
			for (int i = 1; i < MAX_AVATARS_NUMBER + 1; i++)
			{
				avatars.Add(i);
			}

			this._pageContentProvider.UpdateData(avatars);
			SwipeListConfig.UpdateDataProvider(this._pageContentProvider);
		}

		public bool FindData(ICard data)
		{
			return data.Id == _selectedAvatarId;
		}

		private void UpdateCard(AvatarViewModel vm, int? data, int index)
		{
			// The setter also calls Refresh, so the icon and state objects follow the new id.
			vm.AvatarId = data;
			// The HasValue test stops an empty slot from matching: a null id reads as 0 through
			// GetValueOrDefault, so with _selectedAvatarId at 0 it would otherwise be on.
			vm.Selector.isOn = vm.AvatarId.GetValueOrDefault() == _selectedAvatarId && vm.AvatarId.HasValue;
		}

		private void ResetCard(AvatarViewModel vm, int index)
		{
			// Clearing the id shows the empty state, and the check below then leaves the toggle
			// off.
			vm.AvatarId = null;
			vm.Selector.isOn = vm.AvatarId.GetValueOrDefault() == _selectedAvatarId && vm.AvatarId.HasValue;
		}

		private void AddCard(AvatarViewModel vm, int index)
		{
			vm.Selector.isOn = vm.AvatarId.GetValueOrDefault() == _selectedAvatarId && vm.AvatarId.HasValue;
			// Old listeners are removed first so a reused view does not call OnAvatarSelected once
			// for every earlier binding.
			vm.Selector.onValueChanged.RemoveAllListeners();
			vm.Selector.onValueChanged.AddListener(
				(value) => {
					// The new value is ignored; OnAvatarSelected reads isOn from the toggle
					// itself.
					OnAvatarSelected(vm.Selector);
				});
		}

		protected override void registerServices()
		{
			base.registerServices();
			
			_settingsManager = _serviceLocator.GetService<ISettingsManager>();
			_userManager = _serviceLocator.GetService<IUserManager>();
			_loca = _serviceLocator.GetService<ILocalization>();
			_cards = _serviceLocator.GetService<ICardManager>();
    	}

		public void OnChangeEmail()
		{
			// Only the change button has a callback; cancel just closes. The callback receives the
			// popup and reads its inputs.
			_bus.Publish(new ShowPopupMessage(this, new NotificationConfig(typeof(ChangeEmailNotification),
				new NotificationButton[] {
					new NotificationButton(Loca.Get("alert_button_change"), OnChangeEmailClosed),
					new NotificationButton(_loca.GetString("alert_button_cancel"))
				},
				new StandardNotificationData {
					Title = Loca.Get("popup_change_email_title")
				})));
		}

		public void OnChangePassword()
		{
			_bus.Publish(new ShowPopupMessage(this, new NotificationConfig(typeof(ChangePasswordNotification),
				new NotificationButton[] {
					new NotificationButton(Loca.Get("alert_button_change"), OnChangePasswordClosed),
					new NotificationButton(_loca.GetString("alert_button_cancel"))
				},
				new StandardNotificationData {
					Title = Loca.Get("popup_change_password_title")
				})));
		}

		public void OnDeleteAccount()
		{
			_bus.Publish(new ShowPopupMessage(this, new NotificationConfig(typeof(DeleteAccountNotification),
				new NotificationButton[] {
					new NotificationButton(Loca.Get("alert_button_delete"), OnDeleteAccountClosed),
					new NotificationButton(_loca.GetString("alert_button_cancel"))
				},
				new StandardNotificationData {
					Title = Loca.Get("popup_delete_account_title")
				})));
		}

		public void OnResendVerificationEmail()
		{
		}

		public void OnGameSettingsClicked() {
			// Hands over the same _settings reference that OnSaveSettings later writes to.
			_bus.Publish(new ShowPopupMessage(this, new NotificationConfig(typeof(GameSettingsNotification),
				new NotificationButton[] {
					new NotificationButton(Loca.Get("alert_button_save"), OnSaveSettings),
					new NotificationButton(_loca.GetString("alert_button_cancel"))
				},
				new GameSettingsNotificationData {
					Title = Loca.Get("settings_advanced_headline"),
					Settings = this._settings
				}
			)));
		}

		public void OnAGBClick()
		{
			// Each link target is a localized string, so the address that opens comes from the
			// current language table.
			Application.OpenURL(Loca.Get("url_terms"));
		}

		public void OnImprintClick()
		{
			Application.OpenURL(Loca.Get("url_imprint"));
		}

		public void OnPrivacyClick()
		{
			Application.OpenURL(Loca.Get("url_privacy"));
		}

		public void OnSupport()
		{
			Application.OpenURL(Loca.Get("url_support"));
		}

		public void OnAvatarSelected(Toggle t)
		{
			var am = t.GetComponentInParent<AvatarViewModel>();
			// Turning a toggle off leaves the selection as it was; the resync below turns the
			// selected one back on.
			if (t.isOn && am != null)
			{
				this._selectedAvatarId = am.AvatarId.Value;
			}

			// Setting isOn during the resync can raise onValueChanged and re-enter this method; it
			// settles because the selection no longer changes.
			SelectCurrentAvatar();
		}

        private void SelectCurrentAvatar()
        {
			// Only views the provider currently holds are updated; slots bound later get their
			// state from UpdateCard or AddCard.
			foreach (var avatar in _pageContentProvider.GetComponents())
			{
				avatar.Selector.isOn = avatar.AvatarId.GetValueOrDefault() == _selectedAvatarId && avatar.AvatarId.HasValue;
			}
        }

        public void OnSetAccountData()
		{
			// The popup loads its own user data in ProcessData, so the data object carries
			// nothing.
			_bus.Publish(new ShowPopupMessage(this, new NotificationConfig(
					typeof(SetAccountDataPopup),
					new NotificationButton[] {
						new NotificationButton("set_user_data_button")
					},
					new StandardNotificationData {
					}
					)));
		}

		public void OnSwitchAccount() {
			// SwitchAccountPopup overrides AddButton with an empty body, so the button given here
			// is not added by that popup.
			_bus.Publish(new ShowPopupMessage(this, new NotificationConfig(
					typeof(SwitchAccountPopup),
					new NotificationButton[] {
						new NotificationButton("alert_button_okay")
					},
					new StandardNotificationData {
					}
					)));
		}

		private void OnSaveSettings(INotification not)
		{
			GameSettingsNotification gameSettings = not as GameSettingsNotification;

			// The three checks run in order, so if more than one toggle is on, the last one wins:
			// None and High both on ends at All. If none is on, the level stays as it was.
			if (gameSettings.VisitorsNone.isOn && _settings.VisitorCapLevel != VisitorCap.None)
			{
				_settings.VisitorCapLevel = VisitorCap.None;
			}

			if (gameSettings.VisitorsMedium.isOn && _settings.VisitorCapLevel != VisitorCap.CustomersOnly)
			{
				_settings.VisitorCapLevel = VisitorCap.CustomersOnly;
			}

			if (gameSettings.VisitorsHigh.isOn && _settings.VisitorCapLevel != VisitorCap.All)
			{
				_settings.VisitorCapLevel = VisitorCap.All;
			}

			// Always reset to false, since the popup has no toggle for it.
			_settings.AnimationsDisabled = false;
			// A stored level other than Miniquests or None becomes None when this box is off.
			_settings.PopupNotificationFilterLevel = gameSettings.BlockMiniquests.isOn ? NotificationFilter.Miniquests : NotificationFilter.None;
			_settings.AllowFriendRequests = !gameSettings.BlockInvites.isOn;
			_settings.AutoDeleteAcre = gameSettings.AutoDeleteAcre.isOn;
			// Inverted to match GameSettingsNotification, which shows the opposite of NoAutoAcre.
			_settings.NoAutoAcre = !gameSettings.NoAutoAcre.isOn;
			_settings.SoundEnabled = gameSettings.Sound.isOn;
			_settings.HideSpecialNPCPublic = gameSettings.HideSpecialNPCPublic.isOn;

			// Settings are written only through the save button; cancel has no callback and leaves
			// _settings untouched.
			_settingsManager.SaveSettings(_settings);
		}

		private void OnSettingsChanged(SettingsChangedMessage msg) {
		}

		private void OnChangeEmailClosed(INotification not)
		{
			ChangeEmailNotification chg = not as ChangeEmailNotification;

			// Both texts are passed exactly as typed, without trimming.
			_settingsManager.ChangeEmail(chg.Email.text, chg.Password.text);
		}

		private void OnChangePasswordClosed(INotification not)
		{
			ChangePasswordNotification chg = not as ChangePasswordNotification;

			// Passes the old password text and then the new one, both untrimmed.
			_settingsManager.ChangePassword(chg.OldPassword.text, chg.NewPassword.text);
		}

		private void OnDeleteAccountClosed(INotification not)
		{
			DeleteAccountNotification deleteAccount = not as DeleteAccountNotification;

			// Sends whatever is in the field. ProcessData has emptied it, so it holds only what
			// the user typed.
			_settingsManager.DeleteAccount(deleteAccount.Password.text);
		}
	}
}
