/*
 * Fires for built animals of one rarity: the shared build checks in base.CheckTrigger run first,
 * then the card's rarity is compared with the configured one.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Modules.Tasks.Trigger
{
    public class BuildAnimalByRarityTaskTrigger : BuildTaskTrigger
    {
        private CardRarity _cardRarity;

        public BuildAnimalByRarityTaskTrigger(IMessageBus messageBus, CardRarity rarity)
            : base(messageBus, CardType.Animal, false)
        {
            _cardRarity = rarity;
        }

        protected override bool CheckTrigger(GameEntity entity, ICard card, bool xpGained)
        {
            if (!base.CheckTrigger(entity, card, xpGained))
            {
                return false;
            }

            // The constructor fixes _cardType to Animal, so the result rests on the rarity
            // comparison.
            if (_cardType == CardType.Animal && card.rarity == _cardRarity)
            {
                return true;
            }

            return false;
        }
    }
}
