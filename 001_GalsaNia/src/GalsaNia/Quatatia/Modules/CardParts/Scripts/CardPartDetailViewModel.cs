/*
 * Unity view for one part-card slot. Assigning Card redraws it, switching between the occupied and
 * empty states and filling in the name, the rarity number, a progress bar of owned against
 * required parts, and the image of the card it redeems into. Selected() sends SelectCard with the
 * card up the object hierarchy for a parent to handle.
 */
using System;
using JetBrains.Annotations;
using GalsaNia.Quatatia.CardParts;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.CardParts.Scripts
{
    public class CardPartDetailViewModel : ViewModelBehavior
    {
        [UsedImplicitly]
        public GameObject OccupiedState;
        [UsedImplicitly]
        public GameObject EmptyState;
        [UsedImplicitly]
        public GameObject SelectedState;

        [UsedImplicitly]
        public CardImage CardImage;
        [UsedImplicitly]
        public Text Name;
        [UsedImplicitly]
        public Text Rarity;
        [UsedImplicitly]
        public ProgressBar ProgressBar;
        [UsedImplicitly]
        public CanvasGroup CanvasGroup;

        private ILocalization _loca;

        private ICard _card;

        protected override void registerServices()
        {
            base.registerServices();
            _loca = _serviceLocator.GetService<ILocalization>();
        }

        public void Selected()
        {
            gameObject.SendMessageUpwards("SelectCard", Card);
        }

        private void Refresh()
        {
            // Only the empty case turns SelectedState off; the occupied path leaves it as it was.
            if (Card == null)
            {
                OccupiedState.SetActive(false);
                EmptyState.SetActive(true);
                SelectedState.SetActive(false);
                return;
            }

            OccupiedState.SetActive(true);
            EmptyState.SetActive(false);

            Name.text = Card.Translation;
            // Rarity is shown as its underlying integer value.
            Rarity.text = ((int)Card.rarity.Value) + String.Empty;

            var cardPartInfo = Card.GetCardInfo<CardPartInfo>();
            ProgressBar.MaxAmount = cardPartInfo.parts;
            // The bar is clamped to the required parts while the text is not: Count 7 with 5 parts
            // fills the bar at 5 and shows "7/5".
            ProgressBar.CurrentAmount = Card.Count > cardPartInfo.parts ? cardPartInfo.parts : Card.Count;
            ProgressBar.FillText.text = Card.Count + "/" + cardPartInfo.parts;

            CardImage.Card = cardPartInfo.RedeemCard;
        }

        public ICard Card
        {
            get { return _card; }
            set
            {
                _card = value;
                Refresh();
            }
        }
    }
}
