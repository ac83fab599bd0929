/*
 * Message built on MessageBase that carries the park input component that sent it and a placement
 * input mode.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Input.Scripts;

namespace GalsaNia.Quatatia.Input.Messages
{
    public class DragPlacementLoadStartedMessage : MessageBase
    {
        public DragPlacementLoadStartedMessage(ParkInputComponent sender, IPlacementInputMode placement) : base(sender)
        {
            // The sender is kept twice: once through the base constructor and once here as a typed
            // property.
            ParkInput = sender;
            Placement = placement;
        }

        public ParkInputComponent ParkInput { get; set; }
        public IPlacementInputMode Placement { get; set; }
    }
}
