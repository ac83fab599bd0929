using GalsaNia.Core.Game.Entities;

namespace GalsaNia.Core.Game.Input {
  /// <summary>
  /// A way of reading the player's input on the park; the input manager hands the input to the
  /// active mode.
  /// </summary>
  public interface IInputMode {
    void Start();

    void Commit();

    void Cancel();

    void SetCurrentCell(Cell cell);

    void SetDown(bool down, Cell cell);

    void OnClicked(Cell cell);

    void OnEntitySelected(GameEntity entity);

    /// <summary>
    /// Whether a press on the cell is meant for this mode rather than for scrolling.
    /// </summary>
    bool IsHotZone(Cell cell);

    bool ShouldScrollAtBorder { get; }
  }
}
