/*
 * Lets the user choose one friend as a trade partner, or nobody (trade with anyone), from a swipe
 * list of friends. Init subscribes to friend-change messages, builds the content provider once,
 * asks the friends manager to refresh and clears the selection. LateInit then clears the selection
 * marks on the visible page. Each FriendsChangedMessage pushes the new friend list into the
 * provider and then into the swipe list. Picking a friend waits a frame, ignores empty entries and
 * friends who cannot trade, stores the friend and marks only the matching entry on the current
 * page.
 */
using System.Collections;
using System.Collections.Generic;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.CardParts;
using GalsaNia.Quatatia.Modules.CardParts.Scripts;
using GalsaNia.Quatatia.Modules.Friends;
using GalsaNia.Quatatia.Modules.Friends.Messages;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Trade.Scripts
{
    public class TradePartnerSelectionViewModel : ViewModelBehavior
    {
        public Toggle TradeAll;
        public GameObject AnyoneSelectedSprite;

        public SwipeListConfig SwipeListConfig;

        private SwipeListContentProvider<TradeFriendViewModel, IFriend> _pageContentProvider;
        private IFriendsManager _friends;

        private IFriend selected;

        /// <summary>
        /// Null means "trade with anyone". Assign through this property rather than the field so
        /// that AnyoneSelectedSprite stays visible exactly while nothing is selected.
        /// </summary>
        public IFriend SelectedFriend
        {
            get { return selected; }
            set
            {
                selected = value;
                AnyoneSelectedSprite.SetActive(selected == null);
            }
        }

        protected override void registerServices()
        {
            base.registerServices();
            this._friends = this._serviceLocator.GetService<IFriendsManager>();
        }

        protected override void Init()
        {
            base.Init();
            AddSubscribtionForCleanup(_bus.Subscribe<FriendsChangedMessage>(OnFriendsChanged));

            // If Init runs again, the existing provider and its delegates are reused.
            if (_pageContentProvider == null)
            {
                _pageContentProvider = new SwipeListContentProvider<TradeFriendViewModel, IFriend>(SwipeListConfig) 
                {
                    UpdateDelegate = UpdateFriend,
                    ResetDelegate = ResetFriend,
                };
            }

            // The subscription is made before this call, so a FriendsChangedMessage published
            // during the refresh reaches OnFriendsChanged.
            _friends.RefreshFriends();
            SelectedFriend = null;
        }
        protected override void LateInit()
        {
            base.LateInit();
            TradeWithAnyone();
        }

        private void UpdateFriend(TradeFriendViewModel vm, IFriend data, int index)
        {
            vm.Friend = data;
        }

        private void ResetFriend(TradeFriendViewModel vm, int index)
        {
            vm.Friend = null;
        }

        public void Show()
        {
            this.gameObject.SetActive(true);
        }

        public void Hide()
        {
            this.gameObject.SetActive(false);
        }

        public void TradeWithAnyone()
        {
            SelectedFriend = null;
            // Only the view models on the current page are cleared.
            var vms = _pageContentProvider.GetComponentsForCurrentPage();
            foreach (var vm in vms)
            {
                vm.Selected = false;
            }
        }

        public IEnumerator SelectTradePartner(TradeFriendViewModel data)
        {
            yield return new WaitForEndOfFrame(); //delay needed to make sure correct selection state
            // An entry with no friend, or a friend whose TradingPossible is false, leaves the
            // previous selection and marks unchanged.
            if (data.Friend == null || !data.Friend.TradingPossible)
            {
                yield break;
            }

            SelectedFriend = data.Friend;

            var vms = _pageContentProvider.GetComponentsForCurrentPage();
            foreach (var vm in vms)
            {
                // The static Equals returns false when only one side is null, so an empty entry is
                // never marked while a friend is selected.
                vm.Selected = Equals(vm.Friend, data.Friend);
            }
        }

        private void OnFriendsChanged(FriendsChangedMessage message)
        {
            _pageContentProvider.UpdateData(message.Friends);
            SwipeListConfig.UpdateDataProvider(_pageContentProvider);
        }
    }
}
