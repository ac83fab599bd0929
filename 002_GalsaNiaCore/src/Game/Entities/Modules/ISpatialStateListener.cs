using System.Collections.Generic;

namespace GalsaNia.Core.Game.Entities.Modules {
  /// <summary>
  /// A module told by its entity's SpatialModule when the entity moves, flips or changes its
  /// footprint; each call carries the cells it occupied before.
  /// </summary>
  public interface ISpatialStateListener {
    void OnSpatialMoved(Cell old, Cell @new, IEnumerable<Cell> oldOccupiedCells);
    void OnSpatialFlipped(IEnumerable<Cell> oldOccupiedCells);
    void OnDeformed(IEnumerable<Cell> oldOccupiedCells);
  }
}
