using GalsaNia.Core.Game.Entities;

namespace GalsaNia.Core.Game.Input {
  /// <summary>
  /// Keeps the active input mode and hands it the player's input.
  /// </summary>
  public interface IInputManager {
    /// <summary>
    /// The mode that becomes active when another one stops.
    /// </summary>
    IInputMode DefaultInputMode { get; set; }

    IWorldPositionProvider WorldView { get; set; }

    /// <summary>
    /// World position of the last handled touch, in cell units.
    /// </summary>
    float HandledTouchX { get; set; }

    float HandledTouchY { get; set; }

    bool SchouldScrollAtBorder { get; }

    IInputMode GetCurrentInputMode();

    void StartInputMode(IInputMode inputMode);

    void StopInputMode(InputModeStop stop);

    bool Handles(Cell cell);

    void InjectDown(Cell cell);

    void InjectUp(Cell cell);

    void InjectCurrentCell(Cell cell);

    void InjectClicked(Cell cell);

    void InjectEntitySelected(GameEntity entity);
  }
}
