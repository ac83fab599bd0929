/*
 * Trigger for building or moving an enclosure whose EnclosureDataProvider lists an enclosure type
 * in the configured bitmask. XP gain never matters, because the constructor passes false.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Trade;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;

namespace GalsaNia.Quatatia.Modules.Tasks.Trigger
{
    public class BuildEnclosureTaskTrigger : BuildTaskTrigger
    {
        protected int _cardCategory;

        public BuildEnclosureTaskTrigger(IMessageBus messageBus, int category)
            : base(messageBus, CardType.Enclosure, false)
        {
            _cardCategory = category;
        }

        protected override bool CheckTrigger(GameEntity entity, ICard card, bool xpGained)
        {
            if (!base.CheckTrigger(entity, card, xpGained))
                return false;
            EnclosureDataProvider enclosureData = entity.GetModule<EnclosureDataProvider>();
            // An entity without the data provider never matches; otherwise any shared bit is
            // enough, e.g. category 4 matches types 5.
            if(enclosureData != null && (enclosureData.EnclosureTypes & _cardCategory) > 0)
            {
                return true;
            }
            return false;
        }
    }
}
