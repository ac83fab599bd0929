/*
 * Trigger for building or moving a building card whose category bitmask overlaps the configured
 * category, optionally only when the build granted XP.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Trade;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;

namespace GalsaNia.Quatatia.Modules.Tasks.Trigger
{
    public class BuildBuildingTaskTrigger : BuildTaskTrigger
    {
        protected int _cardCategory;

        public BuildBuildingTaskTrigger(IMessageBus messageBus, int category, bool atXpGainOnly)
            : base(messageBus, CardType.Building, atXpGainOnly)
        {
            _cardCategory = category;
        }

        protected override bool CheckTrigger(GameEntity entity, ICard card, bool xpGained)
        {
            if (!base.CheckTrigger(entity, card, xpGained))
                return false;
            // The base check has already rejected null cards and other card types; e.g. category 4
            // matches card category 6.
            if ((card.category & _cardCategory) > 0)
            {
                return true;
            }

            return false;
        }
    }
}
