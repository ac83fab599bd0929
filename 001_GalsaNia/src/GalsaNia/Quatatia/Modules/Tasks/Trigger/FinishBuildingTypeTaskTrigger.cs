/*
 * Supplies the check for FinishTypeTaskTrigger that fires when a building card's entity finishes
 * and its BuildingDataProvider reports the configured building type, passed in as a string.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;

namespace GalsaNia.Quatatia.Modules.Tasks.Trigger
{
    public class FinishBuildingTypeTaskTrigger : FinishTypeTaskTrigger
    {
        public FinishBuildingTypeTaskTrigger(IMessageBus messageBus, string buildingType)
            : base(messageBus, CardType.Building, buildingType)
        {
        }

        protected override bool CheckTrigger(GameEntity entity, ICard card)
        {
            // Cards of any other type are rejected before the entity's modules are looked up.
            if (card.type != _cardType)
            {
                return false;
            }

            var module = entity.GetModule<BuildingDataProvider>();
            if (module != null && module.BuildingType == _entityType)
            {
                return true;
            }

            return false;
        }
    }
}
