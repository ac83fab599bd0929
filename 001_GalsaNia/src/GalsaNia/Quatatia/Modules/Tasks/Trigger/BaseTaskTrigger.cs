/*
 * Base for task triggers. Subclasses subscribe to bus messages, register the tokens with
 * AddSubscription, and call Trigger when a message matches, which invokes the callback the owning
 * task installed.
 */
using System.Collections.Generic;

using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Tasks.Trigger
{
    public abstract class BaseTaskTrigger : ITaskTrigger
    {
        private List<MessageSubscriptionToken> _subscriptionTokens;

        protected BaseTaskTrigger()
        {
        }

        public TriggerCallback OnTrigger { get; set; }

        protected void Trigger()
        {
            if (OnTrigger != null)
                OnTrigger();
        }

        protected void AddSubscription(MessageSubscriptionToken token)
        {
            if (_subscriptionTokens == null)
                _subscriptionTokens = new List<MessageSubscriptionToken>();
            _subscriptionTokens.Add(token);
        }

        public virtual void Remove()
        {
            if (_subscriptionTokens != null)
            {
                foreach (MessageSubscriptionToken token in _subscriptionTokens)
                {
                    if (token == null)
                        continue;
                    token.Dispose();
                }
                // Disposes every stored token and clears the list, so a second Remove has nothing
                // left to dispose.
                _subscriptionTokens.Clear();
            }
        }
    }
}
