/*
 * Carries nothing but its sender; it implements IMessage directly instead of deriving from
 * MessageBase, so it stores Sender itself.
 */
using System;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Input.Scripts
{
    public class RefreshContextMenuMessage : IMessage
    {
        private readonly object _sender;

        public RefreshContextMenuMessage(object sender)
        {
            _sender = sender;
        }


        public Object Sender
        {
            get { return _sender; }
        }
    }
}
