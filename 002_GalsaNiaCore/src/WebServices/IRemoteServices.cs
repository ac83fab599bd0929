using System;

namespace GalsaNia.Core.WebServices
{
    /// <summary>
    /// The connection to the game server.
    /// </summary>
    public interface IRemoteServices
    {
        String Endpoint { get; set; }

        /// <summary>
        /// A new, empty message with its own id; a call fills it (PrepareMessage) before it is
        /// queued.
        /// </summary>
        WebMessage CreateMessage();

        /// <summary>
        /// Queues the message for the server; its answer goes back to the call.
        /// </summary>
        void QueueMessage(IWebCall call, WebMessage message);
    }
}
