/*
 * Manages the signed-in player: it logs in, keeps the account and level data, and handles
 * switching between accounts. Login uses the username and password saved in PlayerPrefs when both
 * keys exist, and otherwise a device identifier. A successful login asks the user service for
 * start data. When a StartDataMessage arrives on the bus, the account settings it carries are
 * applied and its cached level info is fed into the level callback, which publishes UserMessage
 * once per initialization. XP messages and grants update the shared UserLevel and the balance
 * provider, and publish change events on the bus.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using System.Security.Cryptography;
using GalsaNia.Quatatia.Modules.Settings;

using GalsaNia.Quatatia.User.Messages;
using GalsaNia.Quatatia.User.DataTransfer;
using GalsaNia.Quatatia.Modules.Settings.Messages;
using GalsaNia.Quatatia.Modules.Settings.Scripts;
using GalsaNia.Core.WebServices;
using Newtonsoft.Json.Linq;


using GalsaNia.Quatatia.Payment;
using Galsania.Quatatia.Modules.StartData;
using GalsaNia.Quatatia.Modules.Notifications;
using Galsania.Quatatia.Modules.StartData.Messages;
using GalsaNia.Core.Application;

namespace GalsaNia.Quatatia.User
{
    public class UserManager : IUserLevelProvider, IUserManager
    {

        /// <summary>
        /// Result codes that login callbacks compare against; getLoginMessage turns the failure
        /// codes into log text.
        /// </summary>
        private const int FAILURE = 0;
        private const int FAILURE_IDENTITY_NOT_FOUND = -1;
        private const int FAILURE_IDENTITY_AMBIGUOUS = -2;
        private const int FAILURE_CREDENTIAL_INVALID = -3;
        private const int FAILURE_UNCATEGORIZED = -4;
        private const int SUCCESS = 1;

        private const string GAME_VERSION_SALT = "GAME_VERSION_SALT_PLACEHOLDER";

        /// <summary>
        /// These two keys hold the credentials of an account the player switched to, and they are
        /// read by Login when both exist.
        /// </summary>
        private const string PlayerPrefsPasswordKey = "FaMo_Acc_Pass";
        private const string PlayerPrefsNameKey = "FaMo_Acc_Name";

        /// <summary>
        /// These two keys record the account that was in use when no switched credentials were
        /// stored, and GetOriginalAccountIdentifier reads them.
        /// </summary>
        private const string PlayerPrefsOriginalName = "FaMo_Origin_Name";
        private const string PlayerPrefsOriginalUserId = "FaMo_Origin_Id";

        private UserService _userService;
        private IMessageBus _messageBus;

        private IUser _user;
        private UserLevel _level;

        private bool _initialized;
        private ISettingsManager _settingsManager;

        private IBalanceProvider _myPayment;
        /// <summary>
        /// Looks the balance provider up lazily and caches it; while the lookup returns null it is
        /// repeated on every access, and GrantedXp skips the balance update.
        /// </summary>
        private IBalanceProvider _payment
        {
            get
            {
                if (_myPayment == null)
                {
                    _myPayment = ServiceLocator.Instance.GetService<IBalanceProvider>();
                }
                return _myPayment;
            }
        }

        private StartDataManager _startData;

        /// <summary>
        /// Holds the requested credentials between SetAccountData and
        /// ChangeLoginAndPasswordOnComplete, so the callback can persist what was sent.
        /// </summary>
        private string tmpUsername;
        private string tmpPassword;

        /// <summary>
        /// Wires bus messages and user-service callbacks to this manager before any login runs;
        /// both login actions share one completion handler, so either path ends in the same success
        /// or failure handling.
        /// </summary>
        public UserManager(UserService userService, IMessageBus messageBus, ISettingsManager settingsManager, StartDataManager startData)
        {

            _messageBus = messageBus;
            _messageBus.Subscribe<XpReceivedMessage>(onXpReceived);

            _messageBus.Subscribe<DeInitializeApplicationMessage>(OnDeInitializeApp);


            _userService = userService;
            _userService.loginAction.OnComplete += logionAction_OnComplete;
            _userService.loginAction.OnError += onError;

            _userService.loginWithUserDataAction.OnComplete += logionAction_OnComplete;
            _userService.loginWithUserDataAction.OnError += onError;

            _userService.validateVersion.OnComplete += validateVersion_OnComplete;
            _userService.validateVersion.OnError += onError;

            _userService.validateLogin.OnComplete += validateLogin_OnComplete;
            _userService.validateLogin.OnError += onError;

            _userService.getAccountSettings.OnComplete += getAccountSettings_OnComplete;
            _userService.getAccountSettings.OnError += onError;

            _userService.getLevelInfo.OnComplete += getLevelInfo_OnComplete;
            _userService.getLevelInfo.OnError += onError;

            _userService.changeUserName.OnComplete += changeUserName_OnComplete;
            _userService.changeUserName.OnError += changeUserName_OnError;

            _userService.changeLoginAndPassword.OnComplete += ChangeLoginAndPasswordOnComplete;

            _settingsManager = settingsManager;

            _startData = startData;
            _messageBus.Subscribe<Galsania.Quatatia.Modules.StartData.Messages.StartDataMessage>(OnGetStartData);

            _level = new UserLevel();

            _initialized = false;

        }

        /// <summary>
        /// Both saved keys must exist to log in with stored credentials; if either is missing, the
        /// device-identifier path is used.
        /// </summary>
        public void Login(string deviceId, string language)
        {
            if (PlayerPrefs.HasKey(PlayerPrefsNameKey) && PlayerPrefs.HasKey(PlayerPrefsPasswordKey))
            {
                this.LoginInternalWithUserData(PlayerPrefs.GetString(PlayerPrefsNameKey), PlayerPrefs.GetString(PlayerPrefsPasswordKey), language);
            }
            else
            {
                LoginInternal(deviceId, language);
            }
        }

        /// <summary>
        /// Off mobile or in the editor, the language argument is used when it is not blank, and
        /// otherwise the system language name is used; mobile builds always send the system
        /// language.
        /// </summary>
        private void LoginInternal(string deviceId = "", string language = "")
        {
            string deviceLang = (Application.isEditor || !Application.isMobilePlatform) && language.Trim() != "" ? language.Trim() : Application.systemLanguage.ToString();

            var clientInformation = new Dictionary<string, string>();

            // Every editor or non-mobile platform reports "Windows" here, and mobile reports
            // Android or iOS depending on the runtime platform.
            if (Application.isEditor || !Application.isMobilePlatform)
            {
                clientInformation.Add("deviceOS", "Windows");
            }
            else
            {
                clientInformation.Add("deviceOS", Application.platform == RuntimePlatform.Android ? "Android" : "iOS");
            }

            clientInformation.Add("gameVersion", Bootstrap.GameVersion.ToString());

            // A null or empty deviceId falls back to a generated unique device identifier, and the
            // result is trimmed before it is sent.
            if (string.IsNullOrEmpty(deviceId))
                deviceId = UniqueIdentifier.Instance.GetUniqueDeviceIdentifier(true, "DEVICE_IDENTIFIER_SALT_PLACEHOLDER");

            _userService.LoginAction(deviceId.Trim(), deviceLang, clientInformation);
        }

        /// <summary>
        /// Builds the same language and client information as LoginInternal, but it sends the
        /// stored username and password in place of a device id.
        /// </summary>
        private void LoginInternalWithUserData(string username, string password, string language="")
        {
            Dictionary<string, string> clientInformation = new Dictionary<string, string>();
            string deviceLang = (Application.isEditor || !Application.isMobilePlatform) && language.Trim() != "" ? language.Trim() : Application.systemLanguage.ToString();

            if (Application.isEditor || !Application.isMobilePlatform)
            {
                clientInformation.Add("deviceOS", "Windows");
            }
            else
            {
                clientInformation.Add("deviceOS", Application.platform == RuntimePlatform.Android ? "Android" : "iOS");
            }

            clientInformation.Add("gameVersion", Bootstrap.GameVersion.ToString());

            _userService.LoginWithUserDataAction(username, password, deviceLang, clientInformation);



        }

        public void ValidateLogin(string username, string password)
        {
            _userService.ValidateLogin(username, password);
        }

        public void ValidateVersion(Version gameVersion)
        {
            _userService.ValidateVersion(gameVersion.ToString());
        }

        /// <summary>
        /// Both values must be non-empty; otherwise the error popup is shown and no request is
        /// made.
        /// </summary>
        public void SetAccountData(string username, string password)
        {
            if (!String.IsNullOrEmpty(username) && !String.IsNullOrEmpty(password))
            {
                tmpUsername = username;
                tmpPassword = password; 
                _userService.ChangeLoginAndPassword(username, password);
            }
            else
            {
                ServiceLocator.Instance.GetService<IMessageBus>().Publish(
                    new GalsaNia.Quatatia.Modules.Notifications.Messages.ShowPopupMessage(this, new NotificationConfig(typeof(StandardNotification),
                    new NotificationButton[] {
                                    new NotificationButton("   "+GalsaNia.Quatatia.Services.Loca.Get("alert_button_ok")+"   ", null,true,null,"button_ok")
                    }, new StandardNotificationData()
                    {
                        Title = GalsaNia.Quatatia.Services.Loca.Get("account_error_title"),
                        Content = GalsaNia.Quatatia.Services.Loca.Get("name_or_passwort_error_text"),
                        Icon = "error",
                    })));
            }
        }

        /// <summary>
        /// Handles the combined response: the "login" part is read from "success" and "state", and
        /// the "password" part from "result". Each failed part shows its own popup, so both can
        /// appear.
        /// </summary>
        private void ChangeLoginAndPasswordOnComplete(JToken jToken)
        {
            bool resultLogin = (bool)jToken["login"]["success"];
            if (resultLogin == false)
            {
                string state = (string)jToken["login"]["state"];
                // The state "same_name" means the login is unchanged, and it counts as success.
                if (state == "same_name")
                {
                    resultLogin = true;
                }
                else
                {
                    ServiceLocator.Instance.GetService<IMessageBus>().Publish(
                        new GalsaNia.Quatatia.Modules.Notifications.Messages.ShowPopupMessage(this, new NotificationConfig(typeof(StandardNotification),
                        new NotificationButton[] {
                                    new NotificationButton("   "+GalsaNia.Quatatia.Services.Loca.Get("alert_button_ok")+"   ", null,true,null,"button_ok")
                        }, new StandardNotificationData()
                        {
                            Title = GalsaNia.Quatatia.Services.Loca.Get("account_error_title"),
                            Content = GalsaNia.Quatatia.Services.Loca.Get("user_exists_error_text"),
                            Icon = "error",
                        })));
                }
            }

            bool resultPassword = (bool)jToken["password"]["result"];
            if (resultPassword == false)
            {
                ServiceLocator.Instance.GetService<IMessageBus>().Publish(
                    new GalsaNia.Quatatia.Modules.Notifications.Messages.ShowPopupMessage(this, new NotificationConfig(typeof(StandardNotification),
                    new NotificationButton[] {
                                    new NotificationButton("   "+GalsaNia.Quatatia.Services.Loca.Get("alert_button_ok")+"   ", null,true,null,"button_ok")
                    }, new StandardNotificationData()
                    {
                        Title = GalsaNia.Quatatia.Services.Loca.Get("account_error_title"),
                        Content = GalsaNia.Quatatia.Services.Loca.Get("set_password_error_text"),
                        Icon = "error",
                    })));
            }

            // Saved credentials are overwritten only when the keys already exist, so only a player
            // logged in through stored credentials gets them refreshed; a player on a device login
            // is not switched to stored credentials.
            if (resultLogin && resultPassword)
            {
                try
                {
                    if (PlayerPrefs.HasKey(PlayerPrefsPasswordKey))
                    {
                        PlayerPrefs.SetString(PlayerPrefsPasswordKey, tmpPassword);
                    }
                    tmpPassword = String.Empty;

                    if (PlayerPrefs.HasKey(PlayerPrefsNameKey))
                    {
                        PlayerPrefs.SetString(PlayerPrefsNameKey, tmpUsername);
                    }
                    tmpUsername = String.Empty;
                }
                catch (Exception)
                {

                }
                ServiceLocator.Instance.GetService<IMessageBus>().Publish(
                    new GalsaNia.Quatatia.Modules.Notifications.Messages.ShowPopupMessage(this, new NotificationConfig(typeof(StandardNotification),
                    new NotificationButton[] {
                                    new NotificationButton("   "+GalsaNia.Quatatia.Services.Loca.Get("alert_button_ok")+"   ", null,true,null,"button_ok")
                    }, new StandardNotificationData()
                    {
                        Title = GalsaNia.Quatatia.Services.Loca.Get("set_account_success_title"),
                        Content = GalsaNia.Quatatia.Services.Loca.Get("set_account_success_text"),
                    })));
            }
        }

        /// <summary>
        /// Returns an empty string when no original id was recorded, and otherwise prefers the
        /// saved original name when it is non-empty, falling back to the id.
        /// </summary>
        public string GetOriginalAccountIdentifier()
        {
            if (!PlayerPrefs.HasKey(PlayerPrefsOriginalUserId))
            {
                return string.Empty;
            }

            if (PlayerPrefs.HasKey(PlayerPrefsOriginalName) && !string.IsNullOrEmpty(PlayerPrefs.GetString(PlayerPrefsOriginalName)))
            {
                return PlayerPrefs.GetString(PlayerPrefsOriginalName);
            }

            return PlayerPrefs.GetString(PlayerPrefsOriginalUserId);
        }

        /// <summary>
        /// Whitespace-only input is rejected, but the untrimmed values are stored. The app then
        /// restarts so that Login picks up the new stored credentials.
        /// </summary>
        public void LoginWithUserdata(string username, string password)
        {
            if (!String.IsNullOrEmpty(username.Trim()) && !String.IsNullOrEmpty(password.Trim()))
            {
                try
                {
                    PlayerPrefs.SetString(PlayerPrefsNameKey, username);
                    PlayerPrefs.SetString(PlayerPrefsPasswordKey, password);
                }
                catch (Exception)
                {

                }
                _messageBus.Publish(new Navigate(this, typeof(SettingsWindow), NavigateAction.Close, WindowMode.FullyModal, null, true));
                RestartApp();
            }
            else
            {
                ServiceLocator.Instance.GetService<IMessageBus>().Publish(
                    new GalsaNia.Quatatia.Modules.Notifications.Messages.ShowPopupMessage(this, new NotificationConfig(typeof(StandardNotification),
                    new NotificationButton[] {
                                    new NotificationButton("   "+GalsaNia.Quatatia.Services.Loca.Get("alert_button_ok")+"   ", null,true,null,"button_ok")
                    }, new StandardNotificationData()
                    {
                        Title = GalsaNia.Quatatia.Services.Loca.Get("account_error_title"),
                        Content = GalsaNia.Quatatia.Services.Loca.Get("name_or_password_empty_error"),
                        Icon = "error",
                    })));
            }

        }

        private void RestartApp()
        {
            Bootstrap.Instance.RestartGame();
        }

        /// <summary>
        /// Removing the stored credentials makes the restarted app log in by device identifier
        /// again.
        /// </summary>
        public void SwitchToOriginalAccount()
        {
            if (PlayerPrefs.HasKey(PlayerPrefsPasswordKey))
            {
                PlayerPrefs.DeleteKey(PlayerPrefsPasswordKey);
            }
            if (PlayerPrefs.HasKey(PlayerPrefsNameKey))
            {
                PlayerPrefs.DeleteKey(PlayerPrefsNameKey);
            }
            _messageBus.Publish(new Navigate(this, typeof(SettingsWindow), NavigateAction.Close, WindowMode.FullyModal, null, true));
            RestartApp();
        }

        /// <summary>
        /// Hashes the ASCII bytes with MD5 and formats the 16-byte digest as 32 lowercase hex
        /// characters with the dashes removed.
        /// </summary>
        public static string GetMd5Sum(string str)
        {
            // Convert the input string to a byte array and compute the hash.
            byte[] hash = MD5.Create().ComputeHash(Encoding.ASCII.GetBytes(str));

            return BitConverter.ToString(hash).Replace("-", "").ToLower();
        }

        /// <summary>
        /// SUCCESS, FAILURE_UNCATEGORIZED, null and any other value fall through to the generic
        /// unknown-error text.
        /// </summary>
        private string getLoginMessage(int? response)
        {
            switch (response)
            {
                case FAILURE:
                    return "Login: Fehler beim Login";

                case FAILURE_IDENTITY_NOT_FOUND:
                    return "Login: User nicht gefunden";

                case FAILURE_IDENTITY_AMBIGUOUS:
                    return "Login: User nicht eindeutig";

                case FAILURE_CREDENTIAL_INVALID:
                    return "Login: Falscher Username oder Passwort";
            }

            return "Login: Unbekannter Fehler";
        }

        public void RefreshLevel()
        {
            _userService.GetLevelInfo();
        }

        #region IUserManager implementation

        public IUser User
        {
            get
            {
                return _user;
            }
        }

        #endregion

        #region IUserLevelProvider implementation

        public ILevel Level
        {
            get
            {
                return _level;
            }
        }

        /// <summary>
        /// Adds the XP locally and reports the old value as the new total minus the grant. For
        /// example, 100 plus 25 gives Xp 125, and the event goes from 100 to 125.
        /// </summary>
        public void GrantedXpLocal(int xp)
        {
            _level.Xp += xp;
            long newxp = _level.Xp;
            _messageBus.Publish(new XpChanged(this, _level.Xp - xp, _level.Xp, _level));
        }

        /// <summary>
        /// The old level is read before UpdateLevel so that the LevelUp message can carry both the
        /// previous and the new level.
        /// </summary>
        public void GrantedXp(ReceivedXp xp)
        {
            int oldLevel = _level.Level;

            UpdateLevel(xp);

            // Only positive amounts are applied; a grant of 50 money and 0 premium sets just
            // BalanceDefault to 50.
            if (xp.MoneyGranted > 0 || xp.PremiumGranted > 0)
            {
                if (_payment != null)
                {
                    BalanceChange bChange = new BalanceChange();

                    if (xp.PremiumGranted > 0)
                    {
                        bChange.BalancePremium = xp.PremiumGranted;
                    }

                    if (xp.MoneyGranted > 0)
                    {
                        bChange.BalanceDefault = xp.MoneyGranted;
                    }

                    _payment.UpdateBalance(bChange);
                }
            }

            if (xp.LevelUp)
            {
                Logger.Log("[User]LevelUp!");
                _messageBus.Publish(new LevelUp(this, oldLevel, _level, xp.Rewards, xp.NewStoryTasks));
            }
        }

        /// <summary>
        /// Captures the previous XP before Update overwrites it. The event's new value comes from
        /// the incoming level, not from _level.
        /// </summary>
        private void UpdateLevel(ILevel level)
        {
            long oldxp = _level.Xp;
            _level.Update(level);
            _messageBus.Publish(new XpChanged(this, oldxp, level.Xp, _level));
        }

        #endregion

        #region changeUserName

        /// <summary>
        /// The friend feature and validation flags are set before the server answers. The failure
        /// and error callbacks set them back to false.
        /// </summary>
        public void ChangeUserName(string newName)
        {
            _userService.ChangeUserName(newName);
            _settingsManager.Settings.FriendFeatureEnabled = true;
            _settingsManager.Settings.UsernameValidated = true;
        }

        #endregion

        #region callbacks

        private void getLevelInfo_OnComplete(GetLevelInfoResponse response)
        {


            // Level info is applied on every call, but the UserMessage and the login-time log are
            // sent only on the first call after construction or after the last
            // DeInitializeApplicationMessage.
            UpdateLevel(response);

            if (!_initialized)
            {
                _initialized = true;
                _messageBus.Publish(new UserMessage(this));
                Logger.Log("Login time: " + Time.realtimeSinceStartup);
            }
        }

        /// <summary>
        /// Runs from OnGetStartData. It stores the user, grants debug access only to admins, and
        /// replaces the settings with the response.
        /// </summary>
        private void getAccountSettings_OnComplete(GetAccountSettingsResponse response)
        {
            _user = response;

            Bootstrap.Instance.DebugAccess = _user.Role == UserRole.Admin;

            _settingsManager.Settings = response;

            // The original name and id are recorded only when neither switched-account key is
            // stored, so a switched account never overwrites them.
            if(!PlayerPrefs.HasKey(PlayerPrefsNameKey) && !PlayerPrefs.HasKey(PlayerPrefsPasswordKey))
            {
                // Placeholder names, in raw or localized form, and empty names are not saved as
                // the original name.
                if (_user.Username != "username_placeholder" && _user.Username != GalsaNia.Quatatia.Services.Loca.Get("username_placeholder") && !string.IsNullOrEmpty(_user.Username))
                {
                    PlayerPrefs.SetString(PlayerPrefsOriginalName, _user.Username);
                }

                PlayerPrefs.SetString(PlayerPrefsOriginalUserId, _user.Id.ToString());
            }

            _messageBus.Publish(new SettingsChangedMessage(this,response));

            // Level data comes from the cached start-data response, not from a separate request,
            // and this is what completes initialization.
            getLevelInfo_OnComplete(_startData.CachedResponse.User_getLevelInfo);

            // Mirrors the server's starter-pack flag into PlayerPrefs, removing the key when the
            // pack was not bought.
            if(!response.HasBoughtStarterPack)
            {
                if (PlayerPrefs.HasKey("StarterPackagePurchased"))
                {
                    PlayerPrefs.DeleteKey("StarterPackagePurchased");
                }
            }
            else
            {
                PlayerPrefs.SetInt("StarterPackagePurchased", 1);
            }
            
            GalsaNia.Quatatia.Payment.PaymentController.Instance.Setup(100, "de", 1, response.Id, true);
        }

        private void onError(WebError error)
        {
            Logger.Log(error);
        }

        private void validateVersion_OnComplete(bool response)
        {
            _messageBus.Publish(new GameVersionValidatedMessage(this, response));
        }

        /// <summary>
        /// Only an exact SUCCESS requests start data; null and failure codes are logged through
        /// getLoginMessage.
        /// </summary>
        private void validateLogin_OnComplete(int? response)
        {
            if (response == SUCCESS)
            {
                Logger.Log("Du bist jetzt eingeloggt!");
                _userService.GetStartData();
            } else
            {
                Logger.Log(getLoginMessage(response));
            }
        }

        private void OnGetStartData(Galsania.Quatatia.Modules.StartData.Messages.StartDataMessage msg)
        {
            getAccountSettings_OnComplete(msg.StartData.User_getAccountSettings);
        }

        /// <summary>
        /// Both login paths end here; a successful login requests start data.
        /// </summary>
        private void logionAction_OnComplete(int? response)
        {
            if (response == SUCCESS)
            {
                Logger.Log("Du bist jetzt eingeloggt!");
                _userService.GetStartData();
            }else{
                // A failed login with stored credentials means the switched account could not be
                // used. The credentials are deleted, and both the OK button and closing the popup
                // restart the game, which then logs in by device identifier.
                if(PlayerPrefs.HasKey(PlayerPrefsNameKey) && PlayerPrefs.HasKey(PlayerPrefsPasswordKey)){
                    PlayerPrefs.DeleteKey(PlayerPrefsNameKey);
                    PlayerPrefs.DeleteKey(PlayerPrefsPasswordKey);
                    ServiceLocator.Instance.GetService<IMessageBus>().Publish(
                        new GalsaNia.Quatatia.Modules.Notifications.Messages.ShowPopupMessage(this, new NotificationConfig(typeof(StandardNotification),
                        new NotificationButton[] {
                                    new NotificationButton(GalsaNia.Quatatia.Services.Loca.Get("alert_button_ok"), (GalsaNia.Quatatia.Modules.Notifications.INotification notification) =>{
                                        Bootstrap.Instance.RestartGame();
                                    },true,null,"button_ok")
                        }, new StandardNotificationData()
                        {
                            Title = GalsaNia.Quatatia.Services.Loca.Get("account_error_title"),
                            Content = GalsaNia.Quatatia.Services.Loca.Get("swtich_account_error"),
                            Icon = "error",
                            OnClose = (GalsaNia.Quatatia.Modules.Notifications.INotification notification) =>{
                                    Bootstrap.Instance.RestartGame();
                            }
                        })));
                }
            }
        }

        private void onXpReceived(XpReceivedMessage message)
        {
            GrantedXp(message.ReceivedXp);
        }

        /// <summary>
        /// On success the new name becomes the recorded original name. On failure the flags set
        /// optimistically in ChangeUserName are cleared. Subscribers are notified in both cases.
        /// </summary>
        private void changeUserName_OnComplete(ChangeUserNameResponse response)
        {
            if (response.Success)
            {
                _user.Username = response.Username;
                PlayerPrefs.SetString(PlayerPrefsOriginalName, response.Username);
            }
            else
            {
                _settingsManager.Settings.FriendFeatureEnabled = false;
                _settingsManager.Settings.UsernameValidated = false;
            }

            _messageBus.Publish(new UserNameChangedMessage(this, response));
        }

        /// <summary>
        /// Clears the optimistic flags before logging the error.
        /// </summary>
        private void changeUserName_OnError(WebError error)
        {
            _settingsManager.Settings.FriendFeatureEnabled = false;
            _settingsManager.Settings.UsernameValidated = false;

            onError(error);
        }

        #endregion

        /// <summary>
        /// Resetting the flag lets the next level-info callback publish UserMessage again after the
        /// app is reinitialized.
        /// </summary>
        private void OnDeInitializeApp(DeInitializeApplicationMessage message)
        {
            _initialized = false;
        }
    }

}
