/*
 * Message that carries a placement input mode alongside a sender of any type.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Input.Scripts;

namespace GalsaNia.Quatatia.Modules.Rewards.Messages
{
    public class PlacementStartedMessage : MessageBase
    {
        public IPlacementInputMode Placement { get; set; }

        /// <summary>
        /// The sender and the placement are separate arguments here, so they need not be the same
        /// object.
        /// </summary>
        public PlacementStartedMessage(object sender, IPlacementInputMode placement) : base(sender)
        {
            Placement = placement;
        }
    }
}
