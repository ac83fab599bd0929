using System;

namespace GalsaNia.Core.Messages
{
    /// <summary>
    /// Hands each published message to the subscribers of its type or of a type it derives from.
    /// </summary>
    public interface IMessageBus
    {
        void Publish<T>(T message) where T : IMessage;

        MessageSubscriptionToken Subscribe<T>(Action<T> handler) where T : IMessage;

        void Unsubscribe(MessageSubscriptionToken token);

        void Unsubscribe<T>(MessageSubscriptionToken token) where T : IMessage;
    }
}
