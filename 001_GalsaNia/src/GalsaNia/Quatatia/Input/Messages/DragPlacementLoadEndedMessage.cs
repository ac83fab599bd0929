/*
 * Message built on MessageBase that carries the park input component that sent it and a placement
 * input mode.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Input.Scripts;

namespace GalsaNia.Quatatia.Input.Messages
{
    public class DragPlacementLoadEndedMessage : MessageBase
    {
        public DragPlacementLoadEndedMessage(ParkInputComponent sender, IPlacementInputMode placement) : base(sender)
        {
            // The sender handed to the base constructor is also kept here with its concrete type,
            // so receivers need no cast.
            ParkInput = sender;
            Placement = placement;
        }

        public ParkInputComponent ParkInput { get; set; }
        public IPlacementInputMode Placement { get; set; }
    }
}
