using GalsaNia.Core.Game.Entities;

namespace GalsaNia.Core.Game.Input {
  /// <summary>
  /// Base of the input modes. Commit runs CommitInternal and Cancel runs CancelInternal; either
  /// one ends the mode, so the input manager returns to its default mode if this one is active.
  /// SetCurrentCell tells OnCurrentCellSet whether the cell changed since the last call.
  /// </summary>
  public abstract class InputMode : IInputMode {
    private Cell _currentCell;

    /// <summary>
    /// Set by the input manager that started this mode.
    /// </summary>
    internal InputManager Manager;

    public virtual void Start() {
    }

    public void Commit() {
      CommitInternal();
      Finish();
    }

    public void Cancel() {
      CancelInternal();
      Finish();
    }

    public void SetCurrentCell(Cell cell) {
      var changed = cell != _currentCell;
      _currentCell = cell;
      OnCurrentCellSet(cell, changed);
    }

    public virtual void SetDown(bool down, Cell cell) {
    }

    public virtual void OnClicked(Cell cell) {
    }

    public virtual void OnEntitySelected(GameEntity entity) {
    }

    public virtual bool IsHotZone(Cell cell) {
      return true;
    }

    public virtual bool ShouldScrollAtBorder {
      get { return false; }
    }

    protected virtual void OnCurrentCellSet(Cell cell, bool changed) {
    }

    protected virtual void CommitInternal() {
    }

    protected virtual void CancelInternal() {
    }

    /// <summary>
    /// Clears what the mode shows; each mode calls it where it ends its work.
    /// </summary>
    protected virtual void CleanUp() {
    }

    private void Finish() {
      if (Manager != null) {
        Manager.Finished(this);
      }
    }
  }
}
