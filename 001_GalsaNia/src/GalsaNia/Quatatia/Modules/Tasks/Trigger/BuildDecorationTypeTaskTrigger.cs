/*
 * Fires when the shared build checks in base.CheckTrigger pass for a decoration card and the
 * entity's DecorationDataProvider reports the configured decoration type; the XP-only flag is
 * handled by the base class.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Modules.Tasks.Trigger
{
    public class BuildDecorationTypeTaskTrigger : BuildTaskTrigger
    {
        private DecorationType _decorationType;

        public BuildDecorationTypeTaskTrigger(IMessageBus messageBus, DecorationType decorationType, bool atXpGainOnly)
            : base(messageBus, CardType.Decoration, atXpGainOnly)
        {
            _decorationType = decorationType;
        }

        protected override bool CheckTrigger(GameEntity entity, ICard card, bool xpGained)
        {
            if (!base.CheckTrigger(entity, card, xpGained))
            {
                return false;
            }

            var module = entity.GetModule<DecorationDataProvider>();
            // An entity without DecorationDataProvider never matches, whatever card came with it.
            if (module != null && _decorationType == module.DecorationType)
            {
                return true;
            }

            return false;
        }
    }
}
