/*
 * Lets the user set a username and password. On opening, it restricts both inputs to email-address
 * characters and fills in the username from the current user; OnSetData then sends the values to
 * IUserManager.
 */
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.User;

using UnityEngine.UI;

public class SetAccountDataPopup : AbstractNotification<StandardNotificationData>
{
	private IUserManager manager;
	public Text UsernameLabel;
	public Text PasswordLabel;

	public InputField UsernameInput;
	public InputField PasswordInput;

	protected override void ProcessData(StandardNotificationData data)
	{
		this.UsernameInput.characterValidation = InputField.CharacterValidation.EmailAddress;
		this.PasswordInput.characterValidation = InputField.CharacterValidation.EmailAddress;

		// The manager is looked up here, so OnSetData works only after the popup has received
		// data.
		this.manager = GalsaNia.Core.Service.ServiceLocator.Instance.GetService<IUserManager>();

		var username = this.manager.User.Username;
		// A null or empty username leaves both the label and the input as they were.
		if (!string.IsNullOrEmpty(username))
		{
			this.UsernameLabel.text = username;
			this.UsernameInput.text = username;
		}
	}

	public void OnSetData() {
		// Sends the input values, trimmed, then clears the password input and label before closing.
		this.manager.SetAccountData(this.UsernameInput.text.Trim(), this.PasswordInput.text.Trim());
		this.PasswordInput.text = string.Empty;
		this.PasswordLabel.text = string.Empty;
		this.Close();
	}
}
