/*
 * Immutable IMessage that carries a sender, a park id and a callback, each set once in the
 * constructor and exposed through read-only properties.
 */
using GalsaNia.Core.Messages;
using System;

namespace GalsaNia.Quatatia.Services
{
    public class SwitchToFriendParkMessage : IMessage
    {
        public object Sender { get { return _sender; } }
        public int ParkId { get { return _parkId; } }
        public Action Callback { get { return _callback; } }

        private readonly object _sender;
        private readonly int _parkId;
        private readonly Action _callback;

        public SwitchToFriendParkMessage(object sender, int parkId, Action callback) {
            _sender = sender;
            _parkId = parkId;
            _callback = callback;
        }
    }
}
