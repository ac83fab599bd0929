namespace GalsaNia.Core.Game.Input {
  /// <summary>
  /// A mode that can be told where to begin.
  /// </summary>
  public interface IStartPositionInputMode {
    Cell StartPosition { set; }
  }
}
