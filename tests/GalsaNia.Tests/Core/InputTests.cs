/*
 * Checks InputManager. Cells, presses and clicks reach the current input mode, and a mode that
 * cancels itself hands control back to the default mode. Stopping a mode commits it only on
 * Confirm. Both modes append to a shared log, so the order of starts, cancels, commits and change
 * events can be asserted.
 */
using System.Collections.Generic;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Input;
using Xunit;

namespace GalsaNia.Tests.Core {
  public class InputTests {
    private class DefaultMode : IInputMode {
      public readonly List<string> Log;
      public DefaultMode(List<string> log) { Log = log; }
      public void Start() { Log.Add("default start"); }
      public void Commit() { Log.Add("default commit"); }
      public void Cancel() { Log.Add("default cancel"); }
      public void SetCurrentCell(Cell cell) { }
      public void SetDown(bool down, Cell cell) { }
      public void OnClicked(Cell cell) { Log.Add("default click"); }
      public void OnEntitySelected(GameEntity entity) { }
      public bool IsHotZone(Cell cell) { return true; }
      public bool ShouldScrollAtBorder { get { return false; } }
    }

    /// <summary>
    /// Placement that lasts while the press is held.
    /// </summary>
    private class HoldMode : InputMode {
      public readonly List<string> Log;
      public HoldMode(List<string> log) { Log = log; }
      public override void Start() { Log.Add("hold start"); }
      /// <summary>
      /// Releasing the press cancels the mode itself, which ends it without a StopInputMode call.
      /// </summary>
      public override void SetDown(bool down, Cell cell) { Log.Add("hold down " + down); if (!down) Cancel(); }
      /// <summary>
      /// Only column x=1 is hot, so Handles is true for (1,2) and false for (2,2).
      /// </summary>
      public override bool IsHotZone(Cell cell) { return cell.X == 1; }
      protected override void OnCurrentCellSet(Cell cell, bool changed) { Log.Add("hold cell " + changed); }
      protected override void CommitInternal() { Log.Add("hold commit"); }
      protected override void CancelInternal() { Log.Add("hold cancel"); }
    }

    [Fact]
    public void InputReachesTheActiveModeUntilItEnds() {
      var log = new List<string>();
      var input = new InputManager();
      input.DefaultInputMode = new DefaultMode(log);
      input.OnInputModeChanged += (sender, e) => log.Add("changed to " + ((InputManager)sender).GetCurrentInputMode().GetType().Name);
      input.StopInputMode(InputModeStop.None);
      var hold = new HoldMode(log);
      input.StartInputMode(hold);
      var cell = Cell.GetCell(1, 2);
      Assert.True(input.Handles(cell));
      Assert.False(input.Handles(Cell.GetCell(2, 2)));
      input.InjectDown(cell);
      // The first report of (1,2) counts as a change and the second does not.
      input.InjectCurrentCell(cell);
      input.InjectCurrentCell(cell);
      // The release logs "hold down False" and cancels hold, and the default mode starts again, so
      // the later click goes to it.
      input.InjectUp(cell);
      input.InjectClicked(cell);
      Assert.Same(input.DefaultInputMode, input.GetCurrentInputMode());
      Assert.Equal(new[] { "default start", "changed to DefaultMode", "default cancel", "hold start", "changed to HoldMode",
        "hold down True", "hold cell True", "hold cell False", "hold down False", "hold cancel", "default start",
        "changed to DefaultMode", "default click" }, log);
    }

    [Fact]
    public void StoppingCommitsOnlyOnConfirm() {
      var log = new List<string>();
      var input = new InputManager();
      input.DefaultInputMode = new DefaultMode(log);
      input.StartInputMode(new HoldMode(log));
      input.StopInputMode(InputModeStop.Confirm);
      input.StartInputMode(new HoldMode(log));
      input.StopInputMode(InputModeStop.Unspecified);
      // Confirm commits the hold mode and Unspecified cancels it; either way the default starts
      // again, and starting a new mode cancels the default first.
      Assert.Equal(new[] { "hold start", "hold commit", "default start", "default cancel", "hold start", "hold cancel", "default start" }, log);
    }
  }
}
