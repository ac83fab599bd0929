/*
 * Fires when the shared build checks in base.CheckTrigger pass for a building card and the built
 * entity's BuildingDataProvider reports the configured building type; the XP-only flag is handled
 * by the base class.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Modules.Tasks.Trigger
{
    public class BuildBuildingTypeTaskTrigger : BuildTaskTrigger
    {
        private BuildingType _buildingType;

        public BuildBuildingTypeTaskTrigger(IMessageBus messageBus, BuildingType buildingType, bool atXpGainOnly)
            : base(messageBus, CardType.Building, atXpGainOnly)
        {
            _buildingType = buildingType;
        }

        protected override bool CheckTrigger(GameEntity entity, ICard card, bool xpGained)
        {
            if (!base.CheckTrigger(entity, card, xpGained))
            {
                return false;
            }

            var module = entity.GetModule<BuildingDataProvider>();
            // An entity lacking BuildingDataProvider never matches, even if the base checks
            // accepted its card.
            if (module != null && _buildingType == module.BuildingType)
            {
                return true;
            }

            return false;
        }
    }
}
