/*
 * Maps the account settings JSON through Newtonsoft.Json into one object that serves as both the
 * settings record and the user record. Most properties bind to snake_case keys through
 * JsonProperty, while those without it bind by property name. Three read-only properties derive
 * values from the loaded data: whether email and password may be changed, and which name to show.
 */
using System;
using GalsaNia.Quatatia.Modules.Settings;
using GalsaNia.Quatatia.Services;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.User.DataTransfer
{
    public class GetAccountSettingsResponse : ISettings, IUser
    {
        /// <summary>
        /// Raw name as set; the Username getter returns it only while UsernameValidated is true.
        /// </summary>
        private string _username;

        public int Id { get; set; }
        public string Email { get; set; }
        public UserRole Role { get; set; }

        #region ISettings Members

        [JsonProperty("avatar_id")]
        public int AvatarId { get; set; }
        [JsonProperty("sound_enabled")]
        public bool SoundEnabled { get; set; }
        [JsonProperty("graphic_settings_animations_off")]
        public bool AnimationsDisabled { get; set; }
        [JsonProperty("graphic_settings_vivarium_off")]
        public bool VivariumDisabled { get; set; }
        [JsonProperty("graphic_settings_visitor_cap")]
        public VisitorCap VisitorCapLevel { get; set; }
        [JsonProperty("invite_enabled")]
        public bool AllowFriendRequests { get; set; }
        [JsonProperty("is_verified")]
        public bool IsVerified { get; set; }
        [JsonProperty("v_bonus_done")]
        public bool VerificationBonusReceived { get; set; }
        [JsonProperty("nickpage")]
        public bool NickpageEnabled { get; set; }
        [JsonProperty("system_notification_filter")]
        public int SystemNotificationFilterLevel { get; set; }
        [JsonProperty("popup_notification_filter")]
        public NotificationFilter PopupNotificationFilterLevel { get; set; }
        [JsonProperty("type")]
        public AccountType AccountType { get; set; }
        [JsonProperty("display_premium_popup")]
        public bool DisplayPremiumPopup { get; set; }
        /// <summary>
        /// No JsonProperty here, so Newtonsoft.Json matches the key by property name, ignoring case
        /// by default.
        /// </summary>
        public String Timezone { get; set; }
        [JsonProperty("language_code")]
        public string LanguageCode { get; set; }
        [JsonProperty("friend_feature_enabled")]
        public bool FriendFeatureEnabled { get; set; }
        #endregion

        #region IUser Members

        [JsonProperty("username_validated")]
        public bool UsernameValidated { get; set; }
        public bool HasPaidPremium { get; set; }
        [JsonProperty("no_auto_acre")]
        public bool NoAutoAcre { get; set; }
        [JsonProperty("auto_delete_acre")]
        public bool AutoDeleteAcre { get; set; }
        [JsonProperty("hide_special_npcs_public")]
        public bool HideSpecialNPCPublic { get; set; }
        [JsonProperty("hasBoughtStarterPack")]
        public bool HasBoughtStarterPack { get; set; }

        /// <summary>
        /// True unless the account is a verified Portal account: Portal with IsVerified false gives
        /// true, verified Portal gives false, and any other type gives true.
        /// </summary>
        public bool ChangeEmailEnabled
        {
            get
            {
                return (AccountType != AccountType.Portal || !IsVerified);
            }
        }

        /// <summary>
        /// Only Default accounts may change the password; every other AccountType yields false.
        /// </summary>
        public bool ChangePasswordEnabled
        {
            get
            {
                return (AccountType == AccountType.Default);
            }
        }

        /// <summary>
        /// Returns the stored name only when UsernameValidated is set, otherwise the localized
        /// placeholder from Loca. The setter stores the value unconditionally, so a name set before
        /// validation is shown once the flag turns true.
        /// </summary>
        public string Username
        {
            get
            {
                return (UsernameValidated ? _username : Loca.Get("username_placeholder"));
            }
            set
            {
                _username = value;
            }
        }

        #endregion
    }
}
