/*
 * Backend notification that lists the cards from its data in a swipe list and lets the player pick
 * one as a gift. Picking a card stores it as SelectedCard and closes the popup. SetFetched reports
 * the notification as fetched with the card id under "card", and it does nothing while no card is
 * picked. ProcessData clears SelectedCard, so each new notification starts without a choice.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Friends.Scripts;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Modules.Trade;
using UnityEngine;
using UnityEngine.UI;

namespace Galsania.Quatatia.Modules.Friends.Scripts
{
    public class FriendGiftNotification : BackendNotification<FriendGiftNotificationData>
    {

        public Text ContentLabel;
        public Text TitleLabel;
        public SwipeListConfig CardViewConfig;
        public ToggleGroup FriendGiftToggleGroup;
        protected FriendGiftNotificationData _data;

        private SwipeListContentProvider<CardViewModel, ICard> _cardProvider;

        public ICard SelectedCard { get; private set; }

        protected override void ProcessData(FriendGiftNotificationData data)
        {
            base.ProcessData(data);

            _data = data;
            _onClose = _data.OnClose;
            TitleLabel.text = _data.Title;
            ContentLabel.text = _data.Content;

            SelectedCard = null;

            RefreshSlots();
        }

        public void GiftCardSelected(GiftCardViewModel vm)
        {
            SelectedCard = vm.Card;
            // The pick is stored before Close, so SelectedCard is already set for SetFetched.
            Close();
        }

        protected override void SetFetched()
        {
            if (SelectedCard != null)
            {
                var parameters = new System.Collections.Generic.Dictionary<string, object>();
                parameters.Add("card", SelectedCard.Id);
                _manager.SetNotificationFetched(Id, parameters);
            }
        }

        private void RefreshSlots()
        {
            if (_cardProvider == null)
            {
                // Built once and reused, so later ProcessData calls only swap in new cards.
                _cardProvider =
                    new SwipeListContentProvider<CardViewModel, ICard>(CardViewConfig)
                    {
                        UpdateDelegate = UpdateSlot,
                        ResetDelegate = ResetSlot
                    };
            }

            _cardProvider.UpdateData(_data.Cards);
            // Hands the updated provider back to the config so the list is rebuilt from the new
            // cards.
            CardViewConfig.UpdateDataProvider(_cardProvider);
        }

        private void UpdateSlot(CardViewModel vm, ICard card, int index)
        {
            vm.Card = card;
            // Putting every slot's toggle into one ToggleGroup keeps the card toggles from being
            // on at the same time.
            vm.Toggle.group = FriendGiftToggleGroup;
            vm.gameObject.SetActive(true);
        }

        private void ResetSlot(CardViewModel vm, int index)
        {
            // Unused slots lose their card and are hidden.
            vm.Card = null;
            vm.gameObject.SetActive(false);
        }

    }
}
