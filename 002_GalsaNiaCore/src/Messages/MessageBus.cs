using System;
using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.Core.Messages
{
    /// <summary>
    /// Delivers synchronously, in the order of subscription. A handler may subscribe or
    /// unsubscribe while a message is delivered: the message goes to the subscribers it had when it
    /// was published, less those that left meanwhile.
    /// </summary>
    public class MessageBus : IMessageBus
    {
        private readonly List<KeyValuePair<MessageSubscriptionToken, Action<IMessage>>> _subscriptions =
            new List<KeyValuePair<MessageSubscriptionToken, Action<IMessage>>>();

        public void Publish<T>(T message) where T : IMessage
        {
            if (message == null) throw new ArgumentNullException("message");
            var type = message.GetType();
            foreach (var each in _subscriptions.Where(s => s.Key.MessageType.IsAssignableFrom(type)).ToList())
            {
                if (_subscriptions.Contains(each)) each.Value(message);
            }
        }

        public MessageSubscriptionToken Subscribe<T>(Action<T> handler) where T : IMessage
        {
            if (handler == null) throw new ArgumentNullException("handler");
            var token = new MessageSubscriptionToken(this, typeof(T));
            _subscriptions.Add(new KeyValuePair<MessageSubscriptionToken, Action<IMessage>>(token, m => handler((T)m)));
            return token;
        }

        public void Unsubscribe(MessageSubscriptionToken token)
        {
            _subscriptions.RemoveAll(s => s.Key == token);
        }

        public void Unsubscribe<T>(MessageSubscriptionToken token) where T : IMessage
        {
            Unsubscribe(token);
        }
    }
}
