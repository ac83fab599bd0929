using System.Collections.Generic;
using GalsaNia.Core.Game;

namespace GalsaNia.Core.Messages
{
    /// <summary>
    /// Asks for the move arrows to be shown around these cells; an empty set hides them.
    /// </summary>
    public class ShowMoveArrowsMessage : MessageBase
    {
        public ShowMoveArrowsMessage(object sender, IEnumerable<Cell> cells)
            : base(sender)
        {
            Cells = cells;
        }

        public IEnumerable<Cell> Cells { get; private set; }
    }
}
