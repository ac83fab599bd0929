/*
 * Displays one counter cell whose state is picked by the count: negative shows Empty, zero shows
 * the greyed NotAvailable image, positive shows Available. Both Refresh overloads set the icon,
 * from a card or a sprite, and then call CheckVisibility.
 */
using GalsaNia.Quatatia;
using GalsaNia.Quatatia.Modules.Cards;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Assets.Quatatia.Modules.Statistics.Scripts
{
    public class StatisticSlot : ViewModelBehavior
    {
        public GameObject Filled;
        public GameObject Empty;

        public Text ValueCount;

        public CardImage Available;
        public CardImage NotAvailable;

        public void Refresh(float count, ICard card = null)
        {
            // A null card leaves the images from the previous refresh in place, as with the reset
            // call Refresh(-1).
            if (card != null)
            {
                Available.Card = card;
                NotAvailable.Card = card;
            }

            CheckVisibility(count);
        }

        public void Refresh(float count, Sprite sprite)
        {
            // Without a sprite the whole slot is hidden and no counts are updated.
            if (sprite == null)
            {
                this.gameObject.SetActive(false);
                return;
            }

            this.gameObject.SetActive(true);

            Available.Icon.sprite = sprite;
            NotAvailable.Icon.sprite = sprite;
            CheckVisibility(count);
        }

        private void CheckVisibility(float count)
        {
            // Empty is optional and null-checked; Filled, Available, NotAvailable and ValueCount
            // must be assigned.
            if (Empty != null) { Empty.gameObject.SetActive(count < 0); }
            Filled.gameObject.SetActive(count >= 0);

            Available.gameObject.SetActive(count > 0);
            NotAvailable.gameObject.SetActive(count == 0);

            // For example a count of 3 activates Filled and Available, hides NotAvailable and
            // shows "3".
            ValueCount.text = count + string.Empty;
        }
    }
}
