/*
 * Message whose only payload is the placement input mode that raised it.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Input.Scripts;

namespace GalsaNia.Quatatia.Input.Messages
{
    public class ServerConfirmationReceivedMessage : MessageBase
    {
        public ServerConfirmationReceivedMessage(IPlacementInputMode sender) : base(sender)
        {
            // The same object serves as both base sender and typed Placement, so the two always
            // start equal.
            Placement = sender;
        }

        public IPlacementInputMode Placement { get; set; }
    }
}
