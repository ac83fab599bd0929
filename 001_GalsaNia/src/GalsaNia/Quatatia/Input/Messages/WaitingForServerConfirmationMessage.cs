/*
 * Message pairing the placement input mode that sent it with a game entity; both values are set
 * once in the constructor.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Input.Scripts;

namespace GalsaNia.Quatatia.Input.Messages
{
    public class WaitingForServerConfirmationMessage : MessageBase
    {
        public WaitingForServerConfirmationMessage(IPlacementInputMode sender, GameEntity entity) : base(sender)
        {
            Placement = sender;
            Entity = entity;
        }

        /// <summary>
        /// Private setters keep Placement and Entity read-only to receivers after construction.
        /// </summary>
        public IPlacementInputMode Placement { get; private set; }
        public GameEntity Entity { get; private set; }
    }
}
