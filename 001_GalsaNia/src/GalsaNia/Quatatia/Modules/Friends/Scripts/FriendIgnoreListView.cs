/*
 * Screen for the ignore list. It shows ignored users in a swipe list and lets the player ignore a
 * user by name with a reason. Init subscribes to bus messages for changed, added and removed
 * ignores, then asks IgnoreManager for a refresh. A change message replaces the shown list, while
 * a successful add or removal triggers another refresh. Adding a user goes through a confirmation
 * popup whose OK button calls AddIgnore. A failed add shows an error popup, and any add result
 * clears both input fields.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Friends.Ignore;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;
using IgnoredUserChangedMessage = GalsaNia.Assets.Quatatia.Modules.Friends.Messages.IgnoredUserChangedMessage;
using IgnoredUserAddedMessage = GalsaNia.Assets.Quatatia.Modules.Friends.Messages.IgnoredUserAddedMessage;
using IgnoredUserRemovedMessage = GalsaNia.Assets.Quatatia.Modules.Friends.Ignore.IgnoredUserRemovedMessage;

namespace GalsaNia.Quatatia.Modules.Friends.Scripts
{
    public class FriendIgnoreListView : ViewModelBehavior
    {
        public SwipeListConfig SwipeListConfig;
        public InputField IgnoreName;
        public InputField IgnoreReason;
        private SwipeListContentProvider<IgnoredUserViewModel, IFriend> _pageContentProvider;
        private IgnoreManager _manager;
        private IEnumerable<IFriend> _ignoredUsers;

        public override void OnAwake()
        {
            base.OnAwake();

            // The null check keeps a single provider even if OnAwake runs more than once.
            if (_pageContentProvider == null)
            {
                _pageContentProvider =
                    new SwipeListContentProvider<IgnoredUserViewModel, IFriend>(SwipeListConfig)
                    {
                        UpdateDelegate = OnUpdateFriendIgnore,
                        ResetDelegate = OnResetIgnore
                    };
            }
        }

        protected override void registerServices()
        {
            base.registerServices();
            _manager = _serviceLocator.GetService<IgnoreManager>();
        }
        
        protected override void Init()
        {
            base.Init();
            AddSubscribtionForCleanup(_bus.Subscribe<IgnoredUserChangedMessage>(OnFriendIgnoredChanged));
            AddSubscribtionForCleanup(_bus.Subscribe<IgnoredUserAddedMessage>(OnFriendIgnoreAdded));
            AddSubscribtionForCleanup(_bus.Subscribe<IgnoredUserRemovedMessage>(OnFriendIgnoreRemoved));
            // Subscribing before this call makes sure the change message that follows is handled.
            _manager.RefreshIgnores();
        }

        private void OnResetIgnore(IgnoredUserViewModel vm, int index)
        {
            vm.IgnoredUser = null;
        }

        private void OnUpdateFriendIgnore(IgnoredUserViewModel vm, IFriend data, int index)
        {
            vm.IgnoredUser = data;
            // A null entry leaves its slot hidden.
            vm.gameObject.SetActive(data != null);
        }

        private void OnFriendIgnoredChanged(IgnoredUserChangedMessage msg)
        {
            // The message's users replace the stored list completely; nothing is merged with
            // earlier data.
            _ignoredUsers = msg.Users;
            RefreshIgnoreList();
        }

        private void OnFriendIgnoreAdded(IgnoredUserAddedMessage msg)
        {
            if (msg.Success)
            {
                // On success the list is reloaded through the manager instead of being patched
                // locally.
                _manager.RefreshIgnores();
            }
            else
            {
                ShowFailurePopup();
            }

            // Both fields are cleared after success and after failure alike.
            IgnoreName.text = string.Empty;
            IgnoreReason.text = string.Empty;
        }

        private void OnFriendIgnoreRemoved(IgnoredUserRemovedMessage msg)
        {
            // A failed removal shows no popup and leaves the list as it is.
            if (msg.Removed)
            {
                _manager.RefreshIgnores();
            }
        }

        private void RefreshIgnoreList()
        {
            _pageContentProvider.UpdateData(_ignoredUsers);

            SwipeListConfig.UpdateDataProvider(_pageContentProvider);
        }

        private void ShowFailurePopup()
        {
            var notificationConfig = new NotificationConfig(typeof(StandardNotification),
                new[]
                {
                    new NotificationButton("   " + Loca.Get("alert_button_ok") + "   ", null, true, null, "button_ok")
                },
                new StandardNotificationData()
                {
                    Title = Loca.Get("error"),
                    Content = Loca.Get("generic_action_error_target_player_not_found"),
                    Icon = "icon_friend_remove"
                }
            );

            _bus.Publish(new ShowPopupMessage(this, notificationConfig));
        }

        public void ShowIgnoreUserPopup()
        {
            var notificationConfig = new NotificationConfig(typeof(StandardNotification),
                new[]
                {
                    new NotificationButton("   " + Loca.Get("alert_button_ok") + "   ", AddIgnore, true, null, "button_ok"),
                    new NotificationButton(Loca.Get("alert_button_cancel"), null, true, null, string.Empty)
                },
                new StandardNotificationData()
                {
                    Title = Loca.Get("confirmation_ignore_sender_title"),
                    Content = Loca.Get("confirmation_ignore_sender", "name", IgnoreName.text),
                    Icon = "icon_friend_remove"
                }
            );

            _bus.Publish(new ShowPopupMessage(this, notificationConfig));
        }

        public void AddIgnore(INotification n)
        {
            // The fields are read when OK is pressed, not when the popup opened, so their current
            // text is sent.
            _manager.createIgnoreByUsername(IgnoreName.text, IgnoreReason.text);
        }
    }
}
