/*
 * Trigger for building or moving a decoration card whose category bitmask overlaps the configured
 * category, optionally only on builds that granted XP.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Trade;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;

namespace GalsaNia.Quatatia.Modules.Tasks.Trigger
{
    public class BuildDecorationTaskTrigger : BuildTaskTrigger
    {
        protected int _cardCategory;

        public BuildDecorationTaskTrigger(IMessageBus messageBus, int category, bool atXpGainOnly)
            : base(messageBus, CardType.Decoration, atXpGainOnly)
        {
            _cardCategory = category;
        }

        protected override bool CheckTrigger(GameEntity entity, ICard card, bool xpGained)
        {
            if (!base.CheckTrigger(entity, card, xpGained))
                return false;
            // Any shared bit is enough: category 3 matches card category 1 or 2.
            if ((card.category & _cardCategory) > 0)
            {
                return true;
            }

            return false;
        }
    }
}
