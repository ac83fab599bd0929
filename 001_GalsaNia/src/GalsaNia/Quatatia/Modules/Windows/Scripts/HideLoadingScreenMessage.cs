/*
 * Bus message with no content beyond the sender object passed to its constructor.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Windows.Scripts
{
    internal class HideLoadingScreenMessage : IMessage
    {
        private readonly object _sender;

        public HideLoadingScreenMessage(object sender)
        {
            _sender = sender;
        }

        public object Sender
        {
            get { return _sender; }
        }
    }
}
