/*
 * Ties one subscription to the bus that made it; MessageBus finds the subscription by comparing
 * tokens by reference.
 */
using System;

namespace GalsaNia.Core.Messages
{
    /// <summary>
    /// Stands for one subscription; disposing it unsubscribes.
    /// </summary>
    public class MessageSubscriptionToken : IDisposable
    {
        private IMessageBus _bus;

        public MessageSubscriptionToken(IMessageBus bus, Type messageType)
        {
            _bus = bus;
            MessageType = messageType;
        }

        public Type MessageType { get; private set; }

        public void Dispose()
        {
            if (_bus == null) return;
            var bus = _bus;
            // Clearing _bus before unsubscribing makes any later Dispose return at once.
            _bus = null;
            bus.Unsubscribe(this);
        }
    }
}
