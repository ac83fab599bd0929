using System;
using System.Collections.Generic;

namespace GalsaNia.Core.Game.Entities.Modules {
  /// <summary>
  /// Position and footprint of an entity, telling nobody of changes. The cell is the position
  /// rounded; OccupiedCells are the local cells translated to it.
  /// </summary>
  public class SimpleSpatialModule : ISpatialModule {

    #region Members
    protected readonly GameEntity _owner;
    private CellSet _localCells = new CellSet();
    private CellSet _occupiedCells = new CellSet();
    #endregion // Members

    public SimpleSpatialModule(GameEntity owner) {
      _owner = owner;
    }

    #region ISpatialModule Implementation
    public float X { get; private set; }
    public float Y { get; private set; }
    public bool Flipped { get; private set; }
    public int StateRevision { get; private set; }

    public Cell Cell {
      // Math.Round rounds halves to even: X of 2.5 gives 2 and 3.5 gives 4, so the cell can lag or
      // lead the position by half a cell.
      get { return Cell.GetCell((int)Math.Round(X), (int)Math.Round(Y)); }
    }

    public CellSet LocalCells {
      get { return _localCells; }
    }

    public CellSet OccupiedCells {
      get { return _occupiedCells; }
    }

    public void Init(float x, float y, CellSet localCells) {
      // Init sets the state without notifying; Reset sets it the same way and then reports a
      // deformation.
      Set(x, y, localCells);
    }

    public void Reset(float x, float y, CellSet localCells) {
      var old = Set(x, y, localCells);
      OnDeformed(old);
    }

    public void MoveTo(Cell cell) {
      MoveTo(cell.X, cell.Y);
    }

    public void MoveTo(float x, float y) {
      var oldCell = Cell;
      // The old cell must be taken before Set, because Cell is derived from X and Y.
      var old = Set(x, y, _localCells);
      OnMoved(oldCell, Cell, old);
    }

    public void Flip() {
      var old = Set(X, Y, _localCells.Flipped());
      // Flipped is toggled after Set but before OnFlipped, so listeners already see the new value.
      Flipped = !Flipped;
      OnFlipped(old);
    }

    public Cell ToLocal(Cell cell) {
      // Example: an entity at cell (3, 4) maps cell (5, 7) to local (2, 3).
      return cell.Translated(-Cell.X, -Cell.Y);
    }
    #endregion // ISpatialModule Implementation

    #region Implementation
    /// <summary>
    /// Returns the cells occupied before.
    /// </summary>
    private IEnumerable<Cell> Set(float x, float y, CellSet localCells) {
      // The previous set is returned so listeners can tell which cells were freed.
      var old = _occupiedCells;
      X = x;
      Y = y;
      _localCells = localCells;
      // Must follow the X and Y assignments, because Cell rounds them. Example: at (2.6, 1.2),
      // local cells (0,0) and (1,0) occupy (3,1) and (4,1).
      _occupiedCells = localCells.Translated(Cell.X, Cell.Y);
      // Bumped on every change, Init included, so readers can detect a change by comparing
      // revisions.
      StateRevision++;
      return old;
    }

    protected virtual void OnMoved(Cell old, Cell @new, IEnumerable<Cell> oldOccupiedCells) {
    }

    protected virtual void OnFlipped(IEnumerable<Cell> oldOccupiedCells) {
    }

    protected virtual void OnDeformed(IEnumerable<Cell> oldOccupiedCells) {
    }
    #endregion // Implementation
  }

  /// <summary>
  /// A spatial module that tells its entity's ISpatialStateListener modules of each change.
  /// </summary>
  public class SpatialModule : SimpleSpatialModule {
    public SpatialModule(GameEntity owner) : base(owner) {
    }

    protected override void OnMoved(Cell old, Cell @new, IEnumerable<Cell> oldOccupiedCells) {
      // Listeners run after the new state is set, so they read the new position and get the old
      // cells as an argument.
      foreach (var each in _owner.GetModules<ISpatialStateListener>()) each.OnSpatialMoved(old, @new, oldOccupiedCells);
    }

    protected override void OnFlipped(IEnumerable<Cell> oldOccupiedCells) {
      foreach (var each in _owner.GetModules<ISpatialStateListener>()) each.OnSpatialFlipped(oldOccupiedCells);
    }

    protected override void OnDeformed(IEnumerable<Cell> oldOccupiedCells) {
      foreach (var each in _owner.GetModules<ISpatialStateListener>()) each.OnDeformed(oldOccupiedCells);
    }
  }
}
