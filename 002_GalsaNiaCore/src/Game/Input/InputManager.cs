using System;
using GalsaNia.Core.Game.Entities;

namespace GalsaNia.Core.Game.Input {
  /// <summary>
  /// One mode is active at a time. Starting a mode cancels the active one first; stopping the
  /// active mode commits or cancels it and makes the default mode active again, as does a mode
  /// that commits or cancels itself. Input goes to the active mode only. Each switch of the active
  /// mode raises OnInputModeChanged, with the manager as sender.
  /// </summary>
  public class InputManager : IInputManager {
    private IInputMode _current;

    public event EventHandler OnInputModeChanged;

    public IInputMode DefaultInputMode { get; set; }

    public IWorldPositionProvider WorldView { get; set; }

    public float HandledTouchX { get; set; }

    public float HandledTouchY { get; set; }

    public bool SchouldScrollAtBorder {
      get { return _current != null && _current.ShouldScrollAtBorder; }
    }

    public IInputMode GetCurrentInputMode() {
      return _current;
    }

    public void StartInputMode(IInputMode inputMode) {
      if (inputMode == _current) {
        return;
      }
      var previous = _current;
      _current = inputMode;
      var mode = inputMode as InputMode;
      if (mode != null) {
        mode.Manager = this;
      }
      if (previous != null) {
        previous.Cancel();
      }
      // The cancelled mode may already have started another one.
      if (_current == inputMode && inputMode != null) {
        inputMode.Start();
      }
      ModeChanged();
    }

    public void StopInputMode(InputModeStop stop) {
      var previous = _current;
      if (previous != null && previous == DefaultInputMode) {
        return;
      }
      _current = DefaultInputMode;
      if (previous != null) {
        if (stop == InputModeStop.Confirm || stop == InputModeStop.OnConfirm) {
          previous.Commit();
        } else {
          previous.Cancel();
        }
      }
      if (_current == DefaultInputMode && _current != null) {
        _current.Start();
      }
      ModeChanged();
    }

    /// <summary>
    /// Whether the active mode takes a press on the cell.
    /// </summary>
    public bool Handles(Cell cell) {
      return _current != null && _current.IsHotZone(cell);
    }

    public void InjectDown(Cell cell) {
      if (_current != null) {
        _current.SetDown(true, cell);
      }
    }

    public void InjectUp(Cell cell) {
      if (_current != null) {
        _current.SetDown(false, cell);
      }
    }

    public void InjectCurrentCell(Cell cell) {
      if (_current != null) {
        _current.SetCurrentCell(cell);
      }
    }

    public void InjectClicked(Cell cell) {
      if (_current != null) {
        _current.OnClicked(cell);
      }
    }

    public void InjectEntitySelected(GameEntity entity) {
      if (_current != null) {
        _current.OnEntitySelected(entity);
      }
    }

    /// <summary>
    /// A mode committed or cancelled itself: the default mode takes over if it was active.
    /// </summary>
    internal void Finished(InputMode mode) {
      if (_current != mode) {
        return;
      }
      _current = DefaultInputMode;
      if (_current != null) {
        _current.Start();
      }
      ModeChanged();
    }

    private void ModeChanged() {
      if (OnInputModeChanged != null) {
        OnInputModeChanged(this, EventArgs.Empty);
      }
    }
  }
}
