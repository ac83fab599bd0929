/*
 * IMessage that carries a sender, a callback and a delay for the friends window, each set only in
 * the constructor and exposed through read-only properties.
 */
using GalsaNia.Core.Messages;
using System;

namespace GalsaNia.Quatatia.Services
{
    public class SwitchToOwnParkMessage : IMessage
    {
        public float FriendsWindowDelay { get { return _friendsWindowDelay; } }
        public object Sender { get { return _sender; } }
        public Action Callback { get { return _callback; } }

        private readonly object _sender;
        private Action _callback;
        private float _friendsWindowDelay;

        public SwitchToOwnParkMessage(object sender, Action callback, float friendsWindowDelay) {
            _sender = sender;
            _callback = callback;
            _friendsWindowDelay = friendsWindowDelay;
        }
    }
}
