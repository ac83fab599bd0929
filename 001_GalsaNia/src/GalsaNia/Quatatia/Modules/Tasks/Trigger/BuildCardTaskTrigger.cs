/*
 * Trigger for building one specific card, matched by id. Unlike the triggers derived from
 * BuildTaskTrigger, it listens only to build messages, so moving an entity never counts.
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
    public class BuildCardTaskTrigger : BaseTaskTrigger
    {
        private int _cardId;

        public BuildCardTaskTrigger(IMessageBus messageBus, int cardId)
        {
            _cardId = cardId;
            AddSubscription(messageBus.Subscribe<GameEntityBuiltMessage>(OnEntityBuilt));
        }

        private void OnEntityBuilt(GameEntityBuiltMessage msg)
        {
            if (CheckTrigger(msg.GameEntity, msg.Card, msg.XpGained))
                Trigger();
        }

        protected virtual bool CheckTrigger(GameEntity entity, ICard card, bool xpGained)
        {
            // The XP flag and entity are passed to the check but not used, and a null card never
            // matches.
            if (card == null || card.Id != _cardId)
                return false;
            
            return true;
        }
    }
}
