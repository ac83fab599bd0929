/*
 * Trigger for placing an animal whose allowed enclosure types overlap a category bitmask, on both
 * build and move messages.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;

namespace GalsaNia.Quatatia.Modules.Tasks.Trigger
{
    public class BuildAnimalTaskTrigger : BuildTaskTrigger
    {
        protected int _cardCategory;
        
        public BuildAnimalTaskTrigger(IMessageBus messageBus, int category)
            : base(messageBus, CardType.Animal, false)
        {
            _cardCategory = category;
        }

        protected override bool CheckTrigger(GameEntity entity, ICard card, bool xpGained)
        {
            // This check replaces the base check instead of calling it. The constructor always
            // passes false for XP-gain-only, so both moves and builds count.
            if (_atXpGainOnly && !xpGained)
                return false;
            if (card == null)
                return false;
            if (card.type == _cardType)
            {
                AnimalDataProvider animalData = entity.GetModule<AnimalDataProvider>();
                // Any shared bit is enough, e.g. category 2 matches allowed types 3.
                if (animalData != null && (animalData.AllowedEnclosureTypes & _cardCategory) > 0)
                    return true;
            }
            return false;
        }
    }
}
