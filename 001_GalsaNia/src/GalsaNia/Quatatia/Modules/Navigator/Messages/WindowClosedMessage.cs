/*
 * Message announcing that a window closed, carrying its window Type, which is set only by the
 * constructor.
 */
using System;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Navigator.Messages
{
    public class WindowClosedMessage : MessageBase
    {
        public WindowClosedMessage(object sender, Type windowType) : base(sender)
        {
            WindowType = windowType;
        }

        public Type WindowType { get; private set; }
    }
}
