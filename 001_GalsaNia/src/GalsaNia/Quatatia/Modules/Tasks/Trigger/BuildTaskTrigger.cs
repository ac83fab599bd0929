/*
 * Base for build triggers that fire when an entity of one card type is placed. It subscribes to
 * both built and moved messages and lets subclasses narrow the match by overriding CheckTrigger,
 * usually after calling this base check.
 */
using System;

using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Trade;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;

namespace GalsaNia.Quatatia.Modules.Tasks.Trigger
{
    public abstract class BuildTaskTrigger : BaseTaskTrigger
    {
        protected CardType _cardType;
        /// <summary>
        /// When true, only builds that report XP gain count.
        /// </summary>
        protected bool _atXpGainOnly;

        public BuildTaskTrigger(IMessageBus messageBus, CardType cardType, bool atXpGainOnly)
        {
            _cardType = cardType;
            _atXpGainOnly = atXpGainOnly;
            AddSubscription(messageBus.Subscribe<GameEntityBuiltMessage>(OnEntityBuilt));
            AddSubscription(messageBus.Subscribe<GameEntityMovedMessage>(OnEntityBuilt));
        }

        private void OnEntityBuilt(GameEntityMovedMessage msg)
        {
            // Move messages carry no XP flag, so they are checked as if no XP was gained and never
            // pass when XP-gain-only is set.
            if (CheckTrigger(msg.GameEntity, msg.Card, false))
                Trigger();
        }
        private void OnEntityBuilt(GameEntityBuiltMessage msg)
        {
            if (CheckTrigger(msg.GameEntity, msg.Card, msg.XpGained))
                Trigger();
        }

        protected virtual bool CheckTrigger(GameEntity entity, ICard card, bool xpGained)
        {
            if (card == null || card.type != _cardType)
                return false;
            if (_atXpGainOnly && !xpGained)
                return false;
            
            return true;
        }
    }
}
