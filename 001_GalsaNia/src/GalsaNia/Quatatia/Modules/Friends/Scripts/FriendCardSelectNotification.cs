/*
 * Backend notification that shows three cards and lets the player tap one. Any tap moves the
 * SelectedCard slot to the tapped position, then asks the manager to mark the notification
 * fetched. When the manager calls OnFetched, all three cards flip with a sound and the data's
 * SelectedCard is added to the card manager. The _hasChosen flag blocks further taps until
 * ProcessData loads new data and resets the slots.
 */
using GalsaNia.Quatatia.CardParts;
using GalsaNia.Quatatia.Modules.Booster;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Friends.Scripts;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

namespace Galsania.Quatatia.Modules.Friends.Scripts
{
    public class FriendCardSelectNotification : BackendNotification<FriendCardSelectNotificationData>
    {
        public Text TitleLabel;
        public Text Content;
        protected FriendCardSelectNotificationData _data;
        private ISoundManager _soundManager;
        private ICardManager _cardManager;

        /// <summary>
        /// Set on the first tap and cleared in ProcessData, so a second tap cannot trigger another
        /// fetch or swap.
        /// </summary>
        private bool _hasChosen = false;
        public BoosterCardViewModel SelectedCard;
        public BoosterCardViewModel SecondCard;
        public BoosterCardViewModel ThirdCard;


        protected override void registerServices()
        {
            base.registerServices();
            _soundManager = _serviceLocator.GetService<ISoundManager>();
            _cardManager = _serviceLocator.GetService<ICardManager>();
        }


        protected override void ProcessData(FriendCardSelectNotificationData data)
        {
            base.ProcessData(data);
            _hasChosen = false;
            _data = data;
            _onClose = _data.OnClose;
            TitleLabel.text = _data.Title;
            Content.text = _data.Content;

            SelectedCard.Card = BuildDisplayableCard(_data.SelectedCard);
            SecondCard.Card = BuildDisplayableCard(_data.SecondCard);
            ThirdCard.Card = BuildDisplayableCard(_data.ThirdCard);

            // All three toggles can be used; any tapped slot ends up showing the SelectedCard.
            SecondCard.Toggle.interactable = true;
            ThirdCard.Toggle.interactable = true;

            foreach (BoosterCardViewModel cardVM in new[] {SelectedCard, SecondCard, ThirdCard})
            {
                cardVM.Reset();
            }
         }

        public void BoosterCardClicked(BoosterCardViewModel boosterCardVM)
        {
            if(_hasChosen)
                return;

           // GetComponentInChildren also checks SelectedCard's own object, so tapping the
           // SelectedCard slot itself skips the swap.
           if (boosterCardVM != SelectedCard.GetComponentInChildren<BoosterCardViewModel>())
            {
                // Swaps world positions. For example, tapping the third slot moves SelectedCard to
                // that spot and moves the third card to SelectedCard's old spot.
                Vector3 temp = boosterCardVM.transform.position;
                boosterCardVM.transform.position = SelectedCard.transform.position;
                SelectedCard.transform.position = temp;
            }

            // The reveal does not happen here; it waits for OnFetched.
            SetFetched();
            _hasChosen = true;
        }

        protected override void SetFetched()
        {
            // OnFetched is handed to the manager as the callback, so the cards flip only when the
            // manager invokes it.
            _manager.SetNotificationFetched(Id, null, OnFetched);
        }
        
        public void OnFetched()
        {
            _soundManager.PlaySound("turn_card");
            TurnCard(SelectedCard);
            TurnCard(SecondCard);
            TurnCard(ThirdCard);
            // Only the data's SelectedCard is added, with count 1, whichever slot was tapped.
            _cardManager.AddCard(_data.SelectedCard,1);
        }
        
        private void TurnCard(BoosterCardViewModel card)
        {
            card.BoosterCard.Revealed = true;
            card.PlayRevealRotation();
        }

        public override void Close()
        {
            InternalClose();
        }

        private ICard BuildDisplayableCard(ICard fullCard)
        {
            // When a CardPartInfo is present, its redeem_card_id is copied onto the card. The same
            // instance is changed and returned.
            if (fullCard.HasCardInfo<CardPartInfo>())
            {
                fullCard.redeemCardId = fullCard.GetCardInfo<CardPartInfo>().redeem_card_id;
            }

            return fullCard;
        }


    }

}
