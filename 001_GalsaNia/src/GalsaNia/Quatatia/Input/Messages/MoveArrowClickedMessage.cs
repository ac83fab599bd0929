using GalsaNia.Core.Messages;
using UnityEngine;

namespace GalsaNia.Quatatia.Input.Messages
{
    /// <summary>
    /// Sent when a move arrow is clicked; Direction is the arrow's grid direction.
    /// </summary>
    public class MoveArrowClickedMessage : MessageBase
    {
        public MoveArrowClickedMessage(object sender, Vector2 direction) : base(sender)
        {
            Direction = direction;
        }

        public Vector2 Direction { get; private set; }
    }
}
