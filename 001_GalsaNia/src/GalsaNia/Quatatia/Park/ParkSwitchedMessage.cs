using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Park
{
    /// <summary>
    /// Published when the park has switched to another park.
    /// </summary>
    class ParkSwitchedMessage : IMessage {
        /// <summary>
        /// Immutable notice of a park switch, holding both instances and the sender.
        /// </summary>
        private readonly Instance _old;
        private readonly Instance _new;
        private readonly object _sender;
        private bool _isOwn;

        public ParkSwitchedMessage(Instance old, Instance @new, object sender, bool isOwn) {
            this._old = old;
            this._new = @new;
            this._sender = sender;
            this._isOwn = isOwn;
        }

        /// <summary>
        /// The old instance.
        /// </summary>
        public Instance Old {
            get { return this._old; }
        }

        /// <summary>
        /// The new instance.
        /// </summary>
        public Instance New {
            get { return this._new; }
        }

        /// <summary>
        /// The sender of the message.
        /// </summary>
        public object Sender {
            get { return this._sender; }
        }

        /// <summary>
        /// True when the switch leads back to the own park, false when it goes to a friend park.
        /// </summary>
        public bool IsOwn {
            get { return this._isOwn; }
        }
    }
}
