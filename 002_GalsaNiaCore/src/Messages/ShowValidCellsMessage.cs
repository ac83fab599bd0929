using System.Collections.Generic;
using GalsaNia.Core.Game;

namespace GalsaNia.Core.Messages
{
    /// <summary>
    /// Asks the grid overlay to mark these cells as valid for the placement in progress; an empty set clears the marks.
    /// </summary>
    public class ShowValidCellsMessage : MessageBase
    {
        public ShowValidCellsMessage(object sender, IEnumerable<Cell> cells)
            : base(sender)
        {
            Cells = cells;
        }

        public IEnumerable<Cell> Cells { get; private set; }
    }
}
