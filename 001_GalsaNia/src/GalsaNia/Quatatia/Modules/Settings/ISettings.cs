/*
 * User settings contract made mostly of read-write flags, strings and levels. ChangeEmailEnabled
 * and ChangePasswordEnabled have no setter, so implementers decide them.
 */
namespace GalsaNia.Quatatia.Modules.Settings
{
    public interface ISettings
    {
        string Email { get; set; }
        AccountType AccountType { get; set; }
        bool AllowFriendRequests { get; set; }
        bool AnimationsDisabled { get; set; }
        int AvatarId { get; set; }
        bool ChangeEmailEnabled { get; }
        bool ChangePasswordEnabled { get; }
        bool DisplayPremiumPopup { get; set; }
        bool IsVerified { get; set; }
        string LanguageCode { get; set; }
        bool NickpageEnabled { get; set; }
        /// <summary>
        /// Popup filtering uses the NotificationFilter flags enum, while
        /// SystemNotificationFilterLevel is a plain int, so the two are not interchangeable.
        /// </summary>
        NotificationFilter PopupNotificationFilterLevel { get; set; }
        bool SoundEnabled { get; set; }
        int SystemNotificationFilterLevel { get; set; }
        string Timezone { get; set; }
        bool VerificationBonusReceived { get; set; }
        /// <summary>
        /// VisitorCap starts at 1, so a default value of 0 is not a named member.
        /// </summary>
        VisitorCap VisitorCapLevel { get; set; }
        bool VivariumDisabled { get; set; }
        bool FriendFeatureEnabled { get; set; }

        bool UsernameValidated { get; set; }
		bool HasPaidPremium { get; set; }
		bool NoAutoAcre { get; set; }
        bool AutoDeleteAcre { get; set; }
        bool HideSpecialNPCPublic { get; set; }
    }
}
