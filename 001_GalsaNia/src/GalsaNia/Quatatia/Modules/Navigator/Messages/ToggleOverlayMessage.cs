/*
 * Message asking for an overlay toggle, carrying the window modality and defaulting to fully
 * modal.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Navigator.Messages
{
    public class ToggleOverlayMessage : MessageBase
    {
        public ToggleOverlayMessage(object sender, WindowMode modalityMode = WindowMode.FullyModal) : base(sender)
        {
            ModalityMode = modalityMode;
        }

        public WindowMode ModalityMode { get; private set; }
    }
}
