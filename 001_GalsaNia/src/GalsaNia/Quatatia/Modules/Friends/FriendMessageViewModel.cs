/*
 * Binds one friend message to a UI row, and assigning FriendMessage redraws it. A null message
 * hides the whole game object. Otherwise date, name and subject are filled and one of three icons
 * is shown. The received-check icon appears when the correspondent equals the receiver, the
 * message icon for unread messages, and the check icon for the rest. Each redraw also clears the
 * delete toggle.
 */
using GalsaNia.Core.DataBinding;
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Quatatia.Helper;

namespace GalsaNia.Quatatia.Modules.Friends
{
	public class FriendMessageViewModel : ViewModelBehavior
	{
		public Text Date;
		public Text Name;
		public Text Subject;
		public Image IconRecieved;
		public Image Icon;
		public Image IconCheck;
		public Toggle DeleteBox;
		public Toggle Selection;
		public bool Selected;

		private IFriendMessage _friendMessage;

		public IFriendMessage FriendMessage
		{
			get
			{
				return _friendMessage;
			}
			set
			{
				_friendMessage = value;
				Refresh();
			}
		}

		private void Refresh()
		{
			if(FriendMessage == null)
			{
				gameObject.SetActive(false);
				return;
			}
			gameObject.SetActive(true);
			Date.text = DateUtils.MessageDateString(FriendMessage.Created);
			Name.text = FriendMessage.Correspondent;
			Subject.text = FriendMessage.Title;


			// For VOMessage this holds for every box other than Inbox, because Correspondent
			// returns Receiver there.
			if(FriendMessage.Correspondent == FriendMessage.Receiver)
			{
				RefreshIcon(FriendMessageViewModel.IconType.ReceivedCheck);
			}
			else
			{
				if(FriendMessage.Type == FriendMessageState.Unread)
				{
					RefreshIcon(FriendMessageViewModel.IconType.Message);
				}
				else
				{
					RefreshIcon(FriendMessageViewModel.IconType.MessageCheck);
				}
			}
			DeleteBox.isOn = false;
		}

		/// <summary>
		/// Exactly one of the three icons stays active; a value outside the enum changes nothing.
		/// </summary>
		private void RefreshIcon(FriendMessageViewModel.IconType iconType)
		{
			switch (iconType)
			{
				case FriendMessageViewModel.IconType.Message:
					Icon.gameObject.SetActive(true);
					IconCheck.gameObject.SetActive(false);
					IconRecieved.gameObject.SetActive(false);
					break;
				case FriendMessageViewModel.IconType.MessageCheck:
					Icon.gameObject.SetActive(false);
					IconCheck.gameObject.SetActive(true);
					IconRecieved.gameObject.SetActive(false);
					break;
				case FriendMessageViewModel.IconType.ReceivedCheck:
					Icon.gameObject.SetActive(false);
					IconCheck.gameObject.SetActive(false);
					IconRecieved.gameObject.SetActive(true);
					break;
			}

		}

		public enum IconType
		{
			ReceivedCheck,
			Message,
			MessageCheck
		}
	}
}
