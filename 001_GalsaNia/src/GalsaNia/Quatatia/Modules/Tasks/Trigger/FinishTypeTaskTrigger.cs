/*
 * Base for triggers that react to finished entities: the constructor stores the card type and
 * expected entity type, then subscribes to GameEntityFinishedMessage, and each message is passed
 * to the subclass's CheckTrigger, calling Trigger on a match.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;

namespace GalsaNia.Quatatia.Modules.Tasks.Trigger
{
    public abstract class FinishTypeTaskTrigger : BaseTaskTrigger
    {
        protected string _entityType;
        protected CardType _cardType;

        public FinishTypeTaskTrigger(IMessageBus messageBus, CardType cardType, string entityType)
        {
            _entityType = entityType;
            _cardType = cardType;

            AddSubscription(messageBus.Subscribe<GameEntityFinishedMessage>(OnEntityFinished));
        }

        private void OnEntityFinished(GameEntityFinishedMessage msg)
        {
            if (CheckTrigger(msg.GameEntity, msg.Card))
            {
                Trigger();
            }
        }

        /// <summary>
        /// Implementations read _cardType and _entityType, both assigned before the subscription is
        /// made.
        /// </summary>
        protected abstract bool CheckTrigger(GameEntity entity, ICard card);
    }
}
