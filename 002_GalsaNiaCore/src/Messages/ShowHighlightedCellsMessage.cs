using System.Collections.Generic;
using GalsaNia.Core.Game;

namespace GalsaNia.Core.Messages
{
    /// <summary>
    /// Asks the grid overlay to highlight these cells; an empty set clears the highlight.
    /// </summary>
    public class ShowHighlightedCellsMessage : MessageBase
    {
        public ShowHighlightedCellsMessage(object sender, IEnumerable<Cell> cells)
            : base(sender)
        {
            Cells = cells;
        }

        public IEnumerable<Cell> Cells { get; private set; }
    }
}
