/*
 * A selectable friend row for mass mail: Refresh, run on awake and whenever MassMailFriend is set,
 * shows the name and hides the row while no friend is assigned.
 */
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Friends.Messages
{
	public class MassMailFriendViewModel : ViewModelBehavior
	{
		public Toggle State;
		public Text Name;

		private IFriend _friend;

		public MassMailFriendViewModel ()
		{
		}

		public IFriend MassMailFriend {
			get {
				return _friend;
			}
			set {
				_friend = value;
				Refresh ();
			}
		}

		public override void OnAwake ()
		{
			base.OnAwake ();
			Refresh ();
		}

		private void Refresh ()
		{
			if (_friend != null) {
				Name.text = _friend.Name;
			}
			gameObject.SetActive (_friend != null);
		}
	}
}
