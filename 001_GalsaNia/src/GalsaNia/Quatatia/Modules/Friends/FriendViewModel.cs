/*
 * Renders one friend slot, switching between empty, invited, accepted and deleted layouts whenever
 * Friend is assigned. Selection lives in the toggle and is mirrored to the animator's IsSelected
 * flag. The remove button finds the clicked row's view model through its Binder and shows a
 * confirmation popup carrying that friend. Its yes callback removes the friend by id through the
 * friends manager.
 */
using GalsaNia.Core.DataBinding;
using GalsaNia.Quatatia.Modules.Tutorial;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Cards;
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Friends.Scripts;
using GalsaNia.Quatatia.Modules.Settings.Scripts;
using GalsaNia.Scripts.UI;

namespace GalsaNia.Quatatia.Modules.Friends
{
	public class FriendViewModel : ViewModelBehavior 
	{
		public Text Name;
		public Text Level;
		public Toggle Toggle;
		public Button RemoveButton;
		public Text InvitedDate;

		public FriendStarViewModel VmStar;

		public GameObject Empty;
		public GameObject Invited;
		public GameObject Accepted;
		public GameObject Deleted;
		public Animator SelectionAnimation;
		public AvatarViewModel Avatar;
		public SwipeListConfig SwipeConfig;

		private IFriend _friend;
		private ICardManager _cards;
		private FriendsManager _manager;

		/// <summary>
		/// The getter reads only the toggle; the setter also drives the highlight animation.
		/// </summary>
		public bool Selected
		{
			get
			{
				return Toggle.isOn;
			}
			set
			{
				Toggle.isOn = value;
				IsSelectedForHighlight = value;
			}
		}

		public bool IsSelectedForHighlight
		{
			get
			{
				// Returns false without reading the parameter while the animator is not active and
				// enabled.
				return (SelectionAnimation.isActiveAndEnabled) ? SelectionAnimation.GetBool("IsSelected") : false;
			}
			set
			{
				SelectionAnimation.SetBool("IsSelected", value);
			}
		}

		public IFriend Friend
		{
			get
			{
				return _friend;
			}
			set
			{
				_friend = value;
				Refresh();
			}
		}

		protected override void registerServices()
		{
			base.registerServices();
			// The as-cast leaves _manager null if the registered service is not a FriendsManager.
			_manager = _serviceLocator.GetService<IFriendsManager>() as FriendsManager;
			_cards = _serviceLocator.GetService<ICardManager>();
		}


		protected virtual void Refresh()
		{
			// Only accepted friends can be toggled.
			Toggle.interactable = Friend != null && Friend.State == FriendState.Accepted;

			// For an empty slot only the empty layout shows; level, date and star keep earlier
			// values.
			if (Friend == null)
			{
				Empty.gameObject.SetActive(true);
				Accepted.gameObject.SetActive(false);
				Invited.gameObject.SetActive(false);
				Deleted.gameObject.SetActive(false);
				Name.gameObject.SetActive(false);
				return;
			}

			Empty.gameObject.SetActive(false);
			Invited.gameObject.SetActive(Friend.State == FriendState.Invite);
			Accepted.gameObject.SetActive(Friend.State == FriendState.Accepted);
			Deleted.gameObject.SetActive(Friend.State == FriendState.Deleted);

			if (Avatar != null)
			{
				Avatar.AvatarId = Friend.AvatarId;
			}					

			Name.gameObject.SetActive(true);
			Name.text = Friend.Name;

			if (Friend.State == FriendState.Invite)
			{
				InvitedDate.text = DateUtils.DateString(Friend.Created);
			}
			else if (Friend.State == FriendState.Accepted)
			{
				// Appending string.Empty turns the level number into text, so 12 becomes "12".
				Level.text = Friend.Level + string.Empty;
				VmStar.StarValue = GetStarValue();
			}
			else if (Friend.State == FriendState.Deleted)
			{
				// A deleted friend cannot stay selected, so both toggle and highlight are cleared.
				if (Toggle.isOn)
				{
					Toggle.isOn = false;
					IsSelectedForHighlight = false;
				}
			}
		}

		public void OnRemoveClicked (GameObject go)
		{
			// The row is taken from the passed object's Binder, not from this instance, so one
			// handler can serve any row.
			IViewModel vm = go.GetComponent<Binder>().GetViewModel();
			FriendViewModel friendViewModel = vm as FriendViewModel;
			if (friendViewModel.Friend == null)
			{
				return;
			}

			string title = null;
			string text = null;

			// Deleted friends match neither branch, leave title null, and get no popup.
			if (friendViewModel.Friend.State == FriendState.Accepted)
			{
				title = Loca.Get("friend_delete_friend_notification_title");
				// The name is passed through ReplaceHtmlChars before it replaces the "user"
				// placeholder.
				text = Loca.Get("friend_delete_friend_notification_text", "user", StringUtils.ReplaceHtmlChars(friendViewModel.Friend.Name));
			}
			else if (friendViewModel.Friend.State == FriendState.Invite)
			{
				title = Loca.Get("friend_delete_friend_invite_notification_title");
				text = Loca.Get("friend_delete_friend_invite_notification_text", "user", StringUtils.ReplaceHtmlChars(friendViewModel.Friend.Name));
			}

			if (title != null && text != null)
			{
				var target = new NotificationConfig(
					typeof(StandardNotification),
					new NotificationButton[]
					{
						new NotificationButton("   " + Loca.Get("alert_button_yes") + "   ", OnDeleteConfirmed, true)
					},
					new FriendNotificationData
					{
						Title = title,
						Content = text,
						Friend = friendViewModel.Friend,
						Icon = "icon_friend_remove"
					}
				);

				_bus.Publish(new ShowPopupMessage(this, target));
			}
		}

		private void OnDeleteConfirmed (INotification notification)
		{
			FriendNotificationData notificationData = notification.GetData() as FriendNotificationData;
			_manager.RemoveFriend(notificationData.Friend.Id);
		}

		public void OnEmptySlotClicked (FriendViewModel friendSlot)
		{
			_manager.OpenFriendInvite();
		}

		public void OnStarButtonClicked ()
		{
			// Calls OnStarClicked on components of this object and its ancestors, passing this
			// view model.
			gameObject.SendMessageUpwards ("OnStarClicked", this);
		}

		/// <summary>
		/// showIcon means open jobs exist and fewer than JOBS_PER_STAR are done. Collected without
		/// showIcon gives 1, collected with it 3, neither gives 2, and showIcon alone gives 0. This
		/// is the same order as VOFriend.StarIcon.
		/// </summary>
		private float GetStarValue()
		{
			bool showIcon = (_friend.JobsOpen > 0 && _friend.JobsDone < FriendsConstants.JOBS_PER_STAR);

			if (!showIcon && _friend.friend_collected_star)
			{
				return 1;
			}
			else if (showIcon && _friend.friend_collected_star)
			{
				return 3;
			}
			else if (!showIcon && !_friend.friend_collected_star)
			{
				return 2;
			}
			else
			{
				return 0;
			}
		}
	}
}
