/*
 * Fires for a built animal whose enclosure's type flags share at least one bit with the configured
 * category. It performs its own checks instead of calling base.CheckTrigger, accepting a null card
 * as well as an animal card.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Modules.Tasks.Trigger
{
    public class BuildAnimalByEnclosureCategoryTaskTrigger : BuildTaskTrigger
    {
        protected int _cardCategory;

        public BuildAnimalByEnclosureCategoryTaskTrigger(IMessageBus messageBus, int category)
            : base(messageBus, CardType.Animal, false)
        {
            _cardCategory = category;
        }

        protected override bool CheckTrigger(GameEntity entity, ICard card, bool xpGained)
        {
            if (_atXpGainOnly && !xpGained)
            {
                return false;
            }

            if (card == null || card.type == _cardType)
            {
                var animalDataProvider = entity.GetModule<AnimalDataProvider>();
                if (animalDataProvider != null)
                {
                    var enclosure = animalDataProvider.EnclosureEntity.GetModule<EnclosureDataProvider>();
                    // Bit-mask test: EnclosureTypes 6 (binary 110) with category 2 (binary 010)
                    // gives 2, which fires; category 1 gives 0 and does not.
                    if (enclosure != null && (enclosure.EnclosureTypes & _cardCategory) > 0)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
