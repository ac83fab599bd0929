/*
 * Contract for the settings holder and account actions. Changing the email and deleting the
 * account take the password, and changing the password takes the old and the new one.
 */
namespace GalsaNia.Quatatia.Modules.Settings
{
    public interface ISettingsManager
    {
        ISettings Settings { get; set; }
        void ChangeEmail(string newMail, string password);
        void ChangePassword(string oldPassword, string newPassword);
        void DeleteAccount(string password);
        void SaveSettings(ISettings settings);
        void ChangeAvatar(int id);
        void ChangeFriendFeatureEnabled(bool value);
    }
}
