/*
 * Slot view that shows a card's image or, with no card, a placeholder. Setting Card always calls
 * Refresh, and each image is touched only if it is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Cards.Scripts
{
    public class AnimalSlot : ViewModelBehavior
    {
        public CardImage CardImage;
        public Image CardOverlay;
        public Image Overlay;
        public Image SelectableBorder;
        public Image Placeholder;
        private ICard _card;

        public ICard Card
        {
            get { return _card; }
            set
            {
                _card = value;
                Refresh();
            }
        }

        /// <summary>
        /// Virtual, so subclasses may override it. With a card set, Overlay and SelectableBorder
        /// keep their previous state, and CardOverlay is shown only if a CardImage exists.
        /// </summary>
        protected virtual void Refresh()
        {
            if (Card == null)
            {
				if (this.CardImage != null)
					this.CardImage.gameObject.SetActive(false);
                
                if (CardOverlay != null)
					CardOverlay.gameObject.SetActive(false);

				if (Overlay != null)
					Overlay.gameObject.SetActive(false);

				if (Placeholder != null)
					Placeholder.gameObject.SetActive(true);

				if (SelectableBorder != null)
					SelectableBorder.gameObject.SetActive(false);
			}
            else
            {
                if (Placeholder != null)
                    Placeholder.gameObject.SetActive(false);

                if (this.CardImage != null)
                {
                    this.CardImage.Card = Card;
                    this.CardImage.gameObject.SetActive(true);
                }

                if (CardOverlay != null)
                    CardOverlay.gameObject.SetActive(this.CardImage != null);
            }
        }
    }
}
