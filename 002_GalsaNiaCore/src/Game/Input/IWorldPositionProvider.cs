namespace GalsaNia.Core.Game.Input {
  /// <summary>
  /// The view onto the park.
  /// </summary>
  public interface IWorldPositionProvider {
    /// <summary>
    /// The cell at the centre of the view.
    /// </summary>
    Cell GetCurrentWorldViewCell();
  }
}
