/*
 * Fires whenever a GameEntityFinishedMessage arrives for an entity of the configured card type
 * whose ParkObjectDataProvider reports the configured game object type. The subscription is made
 * in the constructor and handed to AddSubscription, so the trigger listens from creation; each
 * matching message calls Trigger again.
 */
using System;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;

namespace GalsaNia.Quatatia.Modules.Tasks.Trigger
{
    public class FinishSpecificTaskTrigger : BaseTaskTrigger
    {
        protected string _gameObjectType;
        protected CardType _cardType;

        public FinishSpecificTaskTrigger(IMessageBus messageBus, CardType cardType, string gameObjectType)
        {
            _gameObjectType = gameObjectType;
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

        protected bool CheckTrigger(GameEntity entity, ICard card)
        {
            if (card.type != _cardType)
            {
                return false;
            }

            // Works for any park object: the match uses the generic ParkObjectDataProvider rather
            // than a type-specific module.
            var module = entity.GetModule<ParkObjectDataProvider>();
            if (module != null && module.GameObjectType == _gameObjectType)
            {
                return true;
            }

            return false;
        }
    }
}
