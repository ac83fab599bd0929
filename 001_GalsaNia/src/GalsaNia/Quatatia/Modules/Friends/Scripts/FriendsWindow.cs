using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Friends.Messages;
using GalsaNia.Quatatia.Modules.Windows;

namespace GalsaNia.Quatatia.Modules.Friends.Scripts
{
    /// <summary>
    /// Window with the player's friends. Opening it asks the server for the friends; the list is
    /// filled when they arrive.
    /// </summary>
    public class FriendsWindow : BaseWindow
    {
        public ListConfig FriendList;

        private ListProvider<IFriend, FriendViewModel> _friendsProvider;
        private IFriendsManager _friends;

        protected override void registerServices()
        {
            base.registerServices();
            _friends = _serviceLocator.GetService<IFriendsManager>();
        }

        protected override void Init()
        {
            base.Init();

            if (_friendsProvider == null)
            {
                _friendsProvider = new ListProvider<IFriend, FriendViewModel>(FriendList)
                {
                    UpdateDelegate = UpdateFriend
                };
            }

            // Subscribed before the request, so a fast answer is not missed.
            AddSubscribtionForCleanup(_bus.Subscribe<FriendsChangedMessage>(OnFriendsChanged));
            _friends.RefreshFriends();
        }

        private void OnFriendsChanged(FriendsChangedMessage msg)
        {
            _friendsProvider.UpdateData(msg.Friends);
        }

        private void UpdateFriend(FriendViewModel vm, IFriend friend)
        {
            vm.Friend = friend;
        }

        /// <summary>
        /// A list item's star (FriendViewModel.OnStarButtonClicked): visits that friend.
        /// </summary>
        private void OnStarClicked(FriendViewModel vm)
        {
            _friends.VisitFriend(vm.Friend);
        }
    }
}
