/*
 * Trigger for building an entity of one card type whose ParkObjectDataProvider reports a given
 * game entity type.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Trade;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;

namespace GalsaNia.Quatatia.Modules.Tasks.Trigger
{
    public class BuildTypeTaskTrigger : BuildTaskTrigger
    {
        protected GameEntityType _entityType;

        public BuildTypeTaskTrigger(IMessageBus messageBus, CardType cardType, GameEntityType entityType)
            : base(messageBus, cardType, false)
        {
            _entityType = entityType;
        }

        protected override bool CheckTrigger(GameEntity entity, ICard card, bool xpGained)
        {
            if (!base.CheckTrigger(entity, card, xpGained))
                return false;

            // XP gain is required whatever the base flag says, so moves, which always report no
            // XP, never count here; the constructor passes false for XP-gain-only.
            if (xpGained)
            {
                ParkObjectDataProvider dataProvider = entity.GetModule<ParkObjectDataProvider>();
                // An entity without the data provider never matches.
                if (dataProvider != null && _entityType == dataProvider.GameEntityType)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
