/*
 * Trigger for building or moving a decoration card of one exact rarity, optionally only when the
 * build granted XP.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Trade;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;

namespace GalsaNia.Quatatia.Modules.Tasks.Trigger
{
    public class BuildDecorationByRarityTaskTrigger : BuildTaskTrigger
    {
        private CardRarity _rarity;

        public BuildDecorationByRarityTaskTrigger(IMessageBus messageBus, CardRarity rar, bool atXpGainOnly)
            : base(messageBus, CardType.Decoration, atXpGainOnly)
        {
            this._rarity = rar;
        }

        protected override bool CheckTrigger(GameEntity entity, ICard card, bool xpGained)
        {
            // Before rarity is compared, the base check requires a non-null card of the decoration
            // type and honours the XP-gain-only flag.
            if (!base.CheckTrigger(entity, card, xpGained))
                return false;
            if (_cardType == CardType.Decoration)
            {
                // Rarity must match exactly; a higher rarity does not count.
                if(card.rarity == _rarity)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
