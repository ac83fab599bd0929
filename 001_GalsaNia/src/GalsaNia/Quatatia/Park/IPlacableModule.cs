using System.Collections.Generic;
using GalsaNia.Core.Game;

namespace GalsaNia.Quatatia.Park
{
    /// <summary>
    /// Entity module that tells where the entity may not be placed, and why.
    /// </summary>
    public interface IPlacableModule
    {
        IEnumerable<Cell> GetInvalidCells(out IEnumerable<NotPlacableReason> reasons);

        bool AnyInvalidCellsAt(Cell cell);

        IEnumerable<Cell> GetOccupiedCells();
    }
}
