/*
 * Refreshes a card view used in trades. VORandomCard instances get their own display: image,
 * translated title, a "Rarity: " line and a hidden currency label. Every other card re-shows the
 * currency label and goes through the base CardViewModel refresh.
 */
using System.Linq;
using GalsaNia.Quatatia;
using UnityEngine;
using GalsaNia.Quatatia.Modules.Cards;

namespace GalsaNia.Quatatia.Modules.Trade.Scripts
{
    public class TradeCardViewModel : CardViewModel
    {
        public override void Refresh()
        {
            if (Card != null && Card is VORandomCard)
            {
                // Takes the first CardImage among the children, inactive ones included because of
                // the true argument. If none is found, the image is left as it was.
                var cardImageButton = GetComponentsInChildren<CardImage>(true).FirstOrDefault();
                if (cardImageButton != null)
                {
                    cardImageButton.Card = Card;
                }

                if (Title != null)
                {
                    Title.text = Card.Translation;
                }

                if (Rarity != null)
                {
                    Rarity.text = "Rarity: " + Card.rarity;
                }

                if (CurrencyLabel != null)
                {
                    CurrencyLabel.gameObject.SetActive(false);
                }
            }
            else
            {
                // The label is switched back on because an earlier random card may have hidden it
                // on this same view.
                if (CurrencyLabel != null)
                {
                    CurrencyLabel.gameObject.SetActive(true);
                }

                base.Refresh();
            }
        }
    }
}
