/*
 * Lets the user log into another account or go back to the original one. ProcessData looks up
 * IUserManager and shows the original account's identifier; OnLogin and OnOriginalAccount use that
 * manager and then close the popup.
 */
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.User;

using UnityEngine.UI;

public class SwitchAccountPopup : AbstractNotification<StandardNotificationData>
{
	private IUserManager manager;

	public Text OriginalAccountLabel;
	public InputField PasswordInput;
	public Text PasswordLabel;

	public InputField UsernameInput;
	public Text UsernameLabel;

	protected override void ProcessData(StandardNotificationData data) {
		// Both inputs, the password included, accept only email-address characters.
		this.UsernameInput.characterValidation = InputField.CharacterValidation.EmailAddress;
		this.PasswordInput.characterValidation = InputField.CharacterValidation.EmailAddress;

		this.manager = GalsaNia.Core.Service.ServiceLocator.Instance.GetService<IUserManager>();

		this.OriginalAccountLabel.text = this.manager.GetOriginalAccountIdentifier();
	}

	/// <summary>
	/// Empty override, so buttons from the NotificationConfig are not added; the popup's own
	/// handlers close it instead.
	/// </summary>
	protected override void AddButton(NotificationButton buttonInfo) {
	}

	public void OnLogin() {
		// Uses the trimmed input field texts, then clears the password input before closing.
		this.manager.LoginWithUserdata(this.UsernameInput.text.Trim(), this.PasswordInput.text.Trim());

		this.PasswordInput.text = string.Empty;

		this.Close();
	}

	public void OnOriginalAccount() {
		this.manager.SwitchToOriginalAccount();

		this.Close();
	}
}
