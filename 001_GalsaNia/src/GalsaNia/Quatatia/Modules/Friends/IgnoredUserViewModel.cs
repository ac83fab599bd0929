/*
 * Displays one ignored user in a list row and lets the player remove the ignore after a
 * confirmation popup. Setting IgnoredUser redraws the row, hiding its game object when the user is
 * null; the popup's OK button calls RemoveIgnore, which asks IgnoreManager, fetched in
 * registerServices, to remove the ignore by the user's id.
 */
using UnityEngine.UI;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Friends.Ignore;

namespace GalsaNia.Quatatia.Modules.Friends
{
	public class IgnoredUserViewModel : ViewModelBehavior
	{
		public Text Name;
		public Text Reason;
		public Text Created;
		private IFriend _user;
		private IgnoreManager _manager;

		public IgnoredUserViewModel ()
		{
		}

		public IFriend IgnoredUser {
			get {
				return _user;
			}
			set {
				_user = value;
				Refresh ();
			}
		}

		protected override void registerServices ()
		{
			base.registerServices ();
			_manager = _serviceLocator.GetService<IgnoreManager>();
		}

		private void Refresh ()
		{
			if (_user == null) {
				gameObject.SetActive (false);
				return;
			}
			// Only the null branch touches the active state; a later non-null user does not
			// re-enable the object.
			Name.text = _user.Name;
			// The ignore reason is shown from the friend's Note field.
			Reason.text = _user.Note;
			Created.text = DateUtils.DateString (_user.Created);
		}

		public void ShowRemoveIgnorePopup ()
		{
			var config =			new NotificationConfig (typeof (StandardNotification), new NotificationButton[] {
				new NotificationButton ("   " + Loca.Get ("alert_button_ok") + "   ", RemoveIgnore, true, null, "button_ok"),
				new NotificationButton (Loca.Get ("alert_button_cancel"), null, true, null, string.Empty)
			},
				new StandardNotificationData {
					Title = Loca.Get ("confirmation_unignore_sender_title"),
					Content = Loca.Get ("confirmation_unignore_sender", "name", IgnoredUser.Name),					Icon = "icon_friend"
				});
			_bus.Publish (new ShowPopupMessage (this, config));
		}

		public void RemoveIgnore (INotification n)
		{
			// The notification argument is not used; the outcome arrives later as
			// IgnoredUserRemovedMessage on the bus.
			_manager.removeIgnore (IgnoredUser.Id);
		}
	}
}
