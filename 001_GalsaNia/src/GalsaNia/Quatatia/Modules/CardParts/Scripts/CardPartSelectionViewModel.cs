/*
 * Unity view for one slot in a part selection; setting either Card or Selected redraws it. A
 * filled slot shows the redeem target of a part card, or the card itself when it has no part info,
 * hides the random-card text and shows the selected background according to the flag. Select()
 * sends SelectPartSelection with the card up the hierarchy.
 */
using JetBrains.Annotations;
using GalsaNia.Quatatia.CardParts;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.CardParts.Scripts
{
    public class CardPartSelectionViewModel : ViewModelBehavior
    {
        [UsedImplicitly]
        public GameObject OccupiedState;
        [UsedImplicitly]
        public GameObject EmptyState;
        [UsedImplicitly]
        public GameObject SelectedBackground;

        [UsedImplicitly]
        public CardImage CardImage;
        [UsedImplicitly]
        public Text RandomCardText;

        // ReSharper disable once InconsistentNaming
        private bool selected;

        private ICard _card;


        public bool Selected
        {
            get { return selected; }
            set
            {
                selected = value;
                Refresh();
            }
        }
        
        public void Select()
        {
            gameObject.SendMessageUpwards("SelectPartSelection", Card);
        }

        private void Refresh()
        {
            // An empty slot leaves SelectedBackground as it was.
            if (Card == null)
            {
                OccupiedState.SetActive(false);
                EmptyState.SetActive(true);
                return;
            }

            OccupiedState.SetActive(true);
            EmptyState.SetActive(false);

            CardImage.gameObject.SetActive(true);
            RandomCardText.gameObject.SetActive(false);


            CardImage.Card = Card.HasCardInfo<CardPartInfo>()
                ? Card.GetCardInfo<CardPartInfo>().RedeemCard
                : Card;

            SelectedBackground.SetActive(selected);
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
