/*
 * Displays one card the player can offer in a trade. Setting Card redraws the view. Random cards
 * show their image and name plus the rarity of the Offer's offered card, with price and progress
 * hidden. Other cards show price, rarity, a parts progress bar and the card redeemed from their
 * CardPartInfo. Offer is read during the refresh of random cards, so it must be set before Card.
 */
using UnityEngine.UI;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.CardParts;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;

namespace GalsaNia.Quatatia.Modules.Trade.Scripts
{
    public class TradeOfferCardViewModel : ViewModelBehavior
    {
        public CardImage CardImage;
        public Text Name;
        public PriceDisplayConfig Price;
        public Text Rarity;
        public ProgressBar ProgressBar;
        public Text ProgressLabel;
        public Toggle CardSelectedToggle;

        private ICard _card;

        public void Selected()
        {
            // Only turning the toggle on reports upwards as "SelectOfferCard". Turning it off
            // sends nothing.
            if (CardSelectedToggle.isOn)
            {
                gameObject.SendMessageUpwards("SelectOfferCard", this);
            }
        }

        protected override void registerServices()
        {
            base.registerServices();
        }

        private void Refresh()
        {
            if (Card is VORandomCard)
            {
                CardImage.Card = Card;
                Name.text = Card.Translation;
                // Rarity here comes from Offer.Offer rather than from Card and is shown as its
                // integer value.
                Rarity.text = ((int) Offer.Offer.rarity.Value) + string.Empty;
                Price.gameObject.SetActive(false);
                ProgressBar.gameObject.SetActive(false);
            }
            else
            {
                Price.gameObject.SetActive(true);
                // The parts info supplies the needed part count and the card those parts redeem.
                var cardPartInfo = Card.GetCardInfo<CardPartInfo>();
                if (ProgressBar != null && ProgressBar.gameObject != null)
                {
                    ProgressBar.gameObject.SetActive(true);
                    ProgressBar.MaxAmount = cardPartInfo.parts;
                    // Progress is capped at the part count. For example, Count 7 with 5 parts
                    // fills the bar 5 of 5, while the label reads "7/5".
                    ProgressBar.CurrentAmount = Card.Count > cardPartInfo.parts ? cardPartInfo.parts : Card.Count;
                    ProgressBar.FillText.text = Card.Count + "/" + cardPartInfo.parts;
                }
                Name.text = Card.Translation;
                Price.Price = Card.Price;
                Rarity.text = ((int) Card.rarity.Value) + string.Empty;
                // The image shows the card the parts redeem, not the offered card itself.
                CardImage.Card = cardPartInfo.RedeemCard;
            }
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

        public VOTradeOffer<ICard> Offer { get; set; }
    }
}
