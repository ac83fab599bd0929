using System;

namespace GalsaNia.Core.Messages
{
    /// <summary>
    /// Represents the base class for all messages.
    /// </summary>
    public abstract class MessageBase : IMessage
    {
        /// <summary>
        /// Held weakly so a queued or stored message does not keep its sender alive; Sender becomes
        /// null once the sender is collected.
        /// </summary>
        private WeakReference _Sender;
        /// <summary>
        /// 发送者
        /// </summary>
        public object Sender
        {
            get
            {
                return this._Sender == null ? null : this._Sender.Target;
            }
        }
        /// <summary>
        /// Initializes a new instance of the MessageBase class.
        /// </summary>
        /// <param name="sender">发送者(必须)</param>
        public MessageBase(object sender)
        {
            if (sender == null)
                throw new ArgumentNullException("sender");

            // A null sender is rejected above, so Sender is null only after collection.
            this._Sender = new WeakReference(sender);
        }
    }
}
