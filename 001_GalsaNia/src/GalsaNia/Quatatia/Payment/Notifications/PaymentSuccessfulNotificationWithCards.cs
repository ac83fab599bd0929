/*
 * Success popup that lists purchased cards in a swipe list. ProcessData runs the base handling and
 * asks UserService for fresh account settings. It then builds a content provider whose delegates
 * bind or clear a card on each CardViewModel slot, fills the texts and icon, loads the cards into
 * the provider, and finally hands the provider to SwipeListConfig.
 */
using UnityEngine.UI;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.User;
using Assets.Quatatia.Payment.Notifications;

namespace GalsaNia.Quatatia.Payment.Notifications
{
    public class PaymentSuccessfulNotificationWithCards : BackendNotification<PaymentSuccessfulNotificationWithCardsData>
    {
		public Text Title;
        public Text Text;
        public Text CardsTitle;

        public SwipeListConfig SwipeListConfig;

        public Image Image;

        private SwipeListContentProvider<CardViewModel, ICard> _content;

        protected override void ProcessData(PaymentSuccessfulNotificationWithCardsData data)
        { 
            base.ProcessData(data);
            //UpdateUserData shows new subscriptions in menu, but doesn't bring information about sufficient _content in notification
            ServiceLocator.Instance.GetService<UserService>().GetAccountSettings();

            // A new provider on each call replaces any earlier one, so cards from a previous
            // payload are dropped.
            _content = new SwipeListContentProvider<CardViewModel, ICard>(SwipeListConfig)
            {
                UpdateDelegate = UpdateCardSlot,
                ResetDelegate = ResetCardSlot
            };
            Title.text = data.Title;
            Text.text = data.Content;
            CardsTitle.text = data.CardsTitle;
            Image.sprite = IconUtils.GetIcon(data.Icon);
            _content.UpdateData(data.Cards);
            SwipeListConfig.UpdateDataProvider(_content);
        }

        private void UpdateCardSlot(CardViewModel vm, ICard data, int index)
        {
            vm.Card = data;
        }

        private void ResetCardSlot(CardViewModel vm, int index)
        {
            // Clearing the card stops a reused slot from still showing its previous card.
            vm.Card = null;
            
        }
    }
}
