/*
 * Shows one friend suggestion (name, level, avatar) and sends an invite for it. Assigning Vo
 * redraws the row. A null Vo hides each assigned element and, when FriendName is set, the whole
 * object, so empty list slots disappear. InviteFriend closes the current popup and asks the
 * friends manager to validate an invite for the suggested name.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Friends.Messages;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Friends.Scripts
{
	public class FriendSuggestionViewModel : ViewModelBehavior
	{
		public Text FriendName;
		public Text FriendLevel;
		public Button InviteButton;
		public Image UserAvatar;

		private IFriendsManager _manager;
		private VOFriendSuggestion _vo;
		
		public FriendSuggestionViewModel(VOFriendSuggestion vo)
		{
			_vo = vo;
		}
		
		public VOFriendSuggestion Vo
		{
			get 
			{
				return _vo;
			}
			set
			{
				_vo = value;
				Refresh();
			}
		}
		
		protected override void Init()
		{
			base.Init();
			
			Refresh();
		}
		
		public override void OnAwake()
		{
			base.OnAwake();
		}
		
		private void Refresh()
		{
			if(FriendName != null)
			{
				if(_vo != null)
				{
					gameObject.SetActive(true);
					FriendName.gameObject.SetActive(true);
					FriendName.text = _vo.Name;
				}
				else
				{
					// Hiding the whole object depends on FriendName being assigned; without it
					// only the other elements are hidden.
					gameObject.SetActive(false);
					FriendName.gameObject.SetActive(false);
				}
			}
			
			if(FriendLevel != null)
			{
				if(_vo != null)
				{
                    FriendLevel.gameObject.SetActive(true);
					FriendLevel.text = _vo.Level.ToString();
				}
				else
				{
					FriendLevel.gameObject.SetActive(false);
				}
			}
			
			if(InviteButton != null)
			{
				if(_vo != null)
				{
					InviteButton.gameObject.SetActive(true);
				}
				else
				{
					InviteButton.gameObject.SetActive(false);
				}
			}

			if(UserAvatar != null)
			{
				if(_vo != null)
				{
                    Sprite sprite = IconUtils.GetAvatarIcon(_vo.AvatarId);
                    UserAvatar.sprite = sprite;
					UserAvatar.gameObject.SetActive(true);
				}
				else
				{
					UserAvatar.gameObject.SetActive(false);
				}
			}
		}
		
		public void InviteFriend()
		{
            // The popup is closed before the invite is validated.
            _bus.Publish(new CloseCurrentPopupMessage(this));
			// The manager is resolved on first use rather than at registration.
			if(_manager == null)
			{
				_manager = _serviceLocator.GetService<IFriendsManager>();
			}
			_manager.ValidateInvite(_vo.Name);
		}
	}
}
