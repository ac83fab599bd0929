/*
 * Invite popup with two button handlers. Each handler passes the popup to IFriendsManager, one
 * through OnInviteClosed and the other through OnSuggestFriends, and then closes it. ProcessData
 * sets only the title.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Notifications;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Friends.Scripts
{
    public class FriendInviteNotification : AbstractNotification<StandardNotificationData>
    {

        public Text Title;
        public InputField InputLabel;

        private IFriendsManager _friendsManager;

        protected override void Init()
        {
            base.Init();
            _friendsManager = ServiceLocator.Instance.GetService<IFriendsManager>();
        }

        public void OnInviteClosedClicked()
        {
            // The manager is called before Close, so it receives the popup while it is still open.
            _friendsManager.OnInviteClosed(this);
            Close();
        }

        public void OnSuggestFriendsClicked()
        {
            _friendsManager.OnSuggestFriends(this);
            Close();
        }

        protected override void ProcessData(StandardNotificationData data)
        {
            Title.text = data.Title;
        }
    }
}
