using System;

namespace GalsaNia.Core.Messages
{
    /// <summary>
    /// Asks for a window, named by its type, to be shown, hidden or closed; the window action, if
    /// any, is handed to the window being shown.
    /// </summary>
    public class Navigate : MessageBase
    {
        public Navigate(object sender, Type windowType, NavigateAction action, WindowMode mode = WindowMode.FullyModal, object windowAction = null, bool force = false)
            : base(sender)
        {
            WindowType = windowType;
            Action = action;
            Mode = mode;
            WindowAction = windowAction;
            Force = force;
        }

        public Type WindowType { get; private set; }

        public NavigateAction Action { get; private set; }

        public WindowMode Mode { get; private set; }

        public object WindowAction { get; private set; }

        public bool Force { get; private set; }
    }
}
