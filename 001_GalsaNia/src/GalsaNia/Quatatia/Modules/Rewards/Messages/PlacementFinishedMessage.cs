/*
 * Message that carries a Cell from any sender object.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Messages;


namespace GalsaNia.Quatatia.Modules.Rewards.Messages
{
    public class PlacementFinishedMessage : MessageBase
    {
        /// <summary>
        /// Unlike several sibling messages, Cell has a public setter, so a receiver can replace it.
        /// </summary>
        public Cell Cell { get; set; }

        public PlacementFinishedMessage(object sender, Cell cell) : base(sender)
        {
            Cell = cell;
        }
    }
}
