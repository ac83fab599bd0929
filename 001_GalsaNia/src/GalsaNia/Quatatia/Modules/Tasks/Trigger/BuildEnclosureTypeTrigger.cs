/*
 * Fires when the shared build checks pass for an enclosure card and the entity's
 * EnclosureDataProvider reports the configured type through GameObjectType; the XP-only flag is
 * handled by the base class.
 */
using System;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Modules.Tasks.Trigger
{
    public class BuildEnclosureTypeTrigger : BuildTaskTrigger
    {
        private string _enclosureType;

        public BuildEnclosureTypeTrigger(IMessageBus messageBus, string enclosureType, bool atXpGainOnly)
            : base(messageBus, CardType.Enclosure, atXpGainOnly)
        {
            _enclosureType = enclosureType;
        }

        protected override bool CheckTrigger(GameEntity entity, ICard card, bool xpGained)
        {
            if (!base.CheckTrigger(entity, card, xpGained))
            {
                return false;
            }

            var module = entity.GetModule<EnclosureDataProvider>();
            // Matches on the enclosure's GameObjectType string with a case-sensitive comparison;
            // entities without the module never match.
            if (module != null && _enclosureType.Equals(module.GameObjectType))
            {
                return true;
            }

            return false;
        }
    }
}
