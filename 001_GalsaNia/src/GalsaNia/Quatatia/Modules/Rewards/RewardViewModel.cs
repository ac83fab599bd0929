/*
 * Displays a single reward in the UI. Assigning Reward calls Refresh, which shows or hides the
 * card image, picks an icon sprite and a count label from the reward's class and type, and toggles
 * the icon and label objects. SpawnReward replays the spawn animation after a delay and plays the
 * particle effect once the animation clip has run. Card rewards rely on the card manager fetched
 * in registerServices.
 */
using System.Collections;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Rewards;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Rewards
{
    public class RewardViewModel : ViewModelBehavior
    {
        private VOReward _reward;
        public CardImage Card;
        public Image BigIcon;
        public Text Label;
        /// <summary>
        /// When false, the label stays hidden even if it has text.
        /// </summary>
        public bool ShowLabel = true;
        public Animation SpawnAnimation;
        public ParticleSystem SpawnEffect;

        private ICardManager _cardManager;

        /// <summary>
        /// Every assignment redraws immediately, and null hides the whole object.
        /// </summary>
        public VOReward Reward
        {
            get
            {
                return _reward;
            }
            set
            {
                _reward = value;
                Refresh();
            }
        }

        protected override void registerServices()
        {
            base.registerServices();
            _cardManager = _serviceLocator.GetService<ICardManager>();
        }

        /// <summary>
        /// Rewinds the spawn animation to its start so that SpawnReward can play it again.
        /// </summary>
        public void Reset()
        {
            if (SpawnAnimation != null)
            {
                SpawnAnimation.Rewind();
            }
        }

        /// <summary>
        /// delay is in seconds. The particle effect follows after a further wait equal to the
        /// animation clip's length.
        /// </summary>
        public void SpawnReward(float delay)
        {
            Reset();
            StartCoroutine(DelayedSpawnReward(delay));
        }

        private IEnumerator DelayedSpawnReward(float delay)
        {
            yield return new WaitForSeconds(delay);
            if (SpawnAnimation != null)
            {
                SpawnAnimation.Play();
                StartCoroutine("DelayedSpawnEffect", SpawnAnimation.clip.length);
            }
        }

        public IEnumerator DelayedSpawnEffect(int delay)
        {
            yield return new WaitForSeconds(delay);
            if (SpawnEffect != null)
            {
                SpawnEffect.Play();
            }
        }

        /// <summary>
        /// Card rewards show the card image and an "Nx" label built from the card's stack_size. The
        /// type checks then pick a sprite and may replace that label; for example, a Money reward
        /// gets its formatted value and the default currency icon. If no label has been chosen by
        /// then, a positive Amount gives a label such as "3x".
        /// </summary>
        private void Refresh()
        {
            if (Reward == null)
            {
                gameObject.SetActive(false);
                return;
            }

            gameObject.SetActive(true);

            string labelText = null;
            string spriteName = null;
            Sprite productSprite = null;

            if (Reward is CardReward)
            {
                ICard c = ((CardReward)Reward).Value;
                Card.gameObject.SetActive(true);
                // The card is reloaded from the card manager by id rather than shown from the
                // reward's own object.
                Card.Card = _cardManager.GetCard(c.Id);

                labelText = Card.Card.stack_size + "x";
            }
            else if (Reward is CardIdReward)
            {
                Card.gameObject.SetActive(true);
                Card.Card = _cardManager.GetCard(((CardIdReward)Reward).Value);
                labelText = Card.Card.stack_size + "x";
            }
            else
            {
                Card.gameObject.SetActive(false);
            }

            if (Reward.Type == RewardType.Booster)
            {
                var booster = (IntReward)Reward;

                // Booster values 1, 2 and 3 map to the booster_bronze, booster_silber and
                // booster_gold sprites. Any other value gets no icon but still shows "1x".
                if (booster.Value == 1)
                {
                    spriteName = "booster_bronze";
                }
                else if (booster.Value == 2)
                {
                    spriteName = "booster_silber";
                }
                else if (booster.Value == 3)
                {
                    spriteName = "booster_gold";
                }

                labelText = "1x";
            }
            else if (Reward.Type == RewardType.RandomCardLevel)
            {
                labelText = "1x";
                spriteName = "card_back";
            }
            else if (Reward.Type == RewardType.Premium)
            {
                labelText = ((IntReward)Reward).Value.FormatNumber();
                spriteName = "icon_currency_premium";
            }
            else if (Reward.Type == RewardType.Xp)
            {
                labelText = ((IntReward)Reward).Value.FormatNumber();
                spriteName = "icon_experience_big";
            }
            else if (Reward.Type == RewardType.Money)
            {
                labelText = ((IntReward)Reward).Value.FormatNumber();
                spriteName = "icon_currency_default";
            }
            else if (Reward.Type == RewardType.GiftCard)
            {
                labelText = "1x";
                spriteName = "friends_giftbox";
            }
            else if (Reward.Type == RewardType.Product)
            {
                // Product rewards get their sprite from ProductUtils and no label of their own.
                productSprite = ProductUtils.GetProductImageSprite(((ProductReward)Reward).ProductId);
            }

            // Fallback for rewards that no case above has labeled, such as products.
            if (labelText == null)
            {
                if (Reward.Amount > 0)
                {
                    labelText = Reward.Amount.FormatNumber() + "x";
                }
            }

            // The icon is hidden first and shown again only when a sprite was chosen. Named
            // sprites load from Resources under Sprites/Icons/, and a sprite name takes precedence
            // over a product sprite.
            if (BigIcon != null)
            {
                BigIcon.gameObject.SetActive(false);
                if (spriteName != null || productSprite != null)
                {
                    BigIcon.sprite = spriteName != null ? Resources.Load<Sprite>("Sprites/Icons/" + spriteName) : productSprite;
                    BigIcon.gameObject.SetActive(true);
                }
            }

            if (Label != null)
            {
                // The label is shown only when ShowLabel is set and the text is non-empty.
                Label.gameObject.SetActive(ShowLabel && !string.IsNullOrEmpty(labelText));
                Label.text = labelText;
            }
        }
    }
}
