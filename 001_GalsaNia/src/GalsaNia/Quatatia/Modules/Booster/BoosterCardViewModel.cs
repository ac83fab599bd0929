using System.Collections;
using GalsaNia.Quatatia.Modules.Cards;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Booster
{
    /// <summary>
    /// Card tile of a booster pack: shows its back until the booster card is revealed. Any card
    /// set on it is held as a booster card.
    /// </summary>
    public class BoosterCardViewModel : CardViewModel
    {
        /// <summary>
        /// Seconds the reveal rotation takes.
        /// </summary>
        public float RevealDuration = 0.5f;

        public Animator RevealAnimator;
        public Transform RevealedState;
        public Text Parts;

        public int SlotId { get; set; }

        /// <summary>
        /// True while the reveal rotation plays.
        /// </summary>
        public bool Revealing { get; set; }

        public override ICard Card
        {
            get { return base.Card; }
            set { base.Card = value == null || value is VOBoosterCard ? value : new VOBoosterCard(value); }
        }

        public VOBoosterCard BoosterCard
        {
            get { return Card as VOBoosterCard; }
            set { Card = value; }
        }

        public bool IsRevealed()
        {
            return BoosterCard != null && BoosterCard.Revealed;
        }

        public override void Refresh()
        {
            base.Refresh();

            if (RevealedState != null)
            {
                RevealedState.gameObject.SetActive(IsRevealed());
            }
        }

        public void PlayRevealRotation()
        {
            StopAllAnimations();
            Revealing = true;
            if (RevealAnimator != null)
            {
                RevealAnimator.SetTrigger("Reveal");
            }
            StartCoroutine(FinishReveal());
        }

        public void StopAllAnimations()
        {
            StopAllCoroutines();
            Revealing = false;
        }

        /// <summary>
        /// Shows the tile as its card stands, with no reveal running.
        /// </summary>
        public void Reset()
        {
            StopAllAnimations();
            Refresh();
        }

        private IEnumerator FinishReveal()
        {
            yield return new WaitForSeconds(RevealDuration);
            Revealing = false;
            Refresh();
        }
    }
}
