/*
 * Fires when the shared build checks in base.CheckTrigger pass for an enclosure object card and
 * the object's template names the configured enclosure object type; the XP-only flag is handled by
 * the base class.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Modules.Tasks.Trigger
{
    public class BuildEnclosureObjectTypeTrigger : BuildTaskTrigger
    {
        private string _enclosureObjectType;

        public BuildEnclosureObjectTypeTrigger(IMessageBus messageBus, string enclosureObjectType, bool atXpGainOnly)
            : base(messageBus, CardType.Enclosure_Object, atXpGainOnly)
        {
            _enclosureObjectType = enclosureObjectType;
        }

        protected override bool CheckTrigger(GameEntity entity, ICard card, bool xpGained)
        {
            if (!base.CheckTrigger(entity, card, xpGained))
            {
                return false;
            }

            var module = entity.GetModule<EnclosureObjectDataProvider>();
            // C# string == compares by value and is case-sensitive; the type comes from the
            // module's Template, not from the card.
            if (module != null && _enclosureObjectType == module.Template.enclosure_object_type)
            {
                return true;
            }

            return false;
        }
    }
}
