/*
 * Fires when the shared build checks in base.CheckTrigger pass and the built entity's animal data
 * reports the configured species type; the XP-only flag is passed through to the base class.
 */
using System;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Modules.Tasks.Trigger
{
    public class BuildAnimalTypeTaskTrigger : BuildTaskTrigger
    {
        private string _animalType;

        public BuildAnimalTypeTaskTrigger(IMessageBus messageBus, string animalType, bool atXpGainOnly)
            : base(messageBus, CardType.Animal, atXpGainOnly)
        {
            _animalType = animalType;
        }

        protected override bool CheckTrigger(GameEntity entity, ICard card, bool xpGained)
        {
            if (!base.CheckTrigger(entity, card, xpGained))
            {
                return false;
            }

            var module = entity.GetModule<AnimalDataProvider>();
            // Entities without AnimalDataProvider never match; the string comparison is ordinal
            // and case-sensitive.
            if (module != null && _animalType.Equals(module.SpeciesType))
            {
                return true;
            }

            return false;
        }
    }
}
