namespace GalsaNia.Core.Game.Entities {
  /// <summary>
  /// Builds a plain entity drawn with the sprite of the given template name.
  /// </summary>
  public interface IGameEntityFactory {
    GameEntity CreateEntity(string templatename);
  }
}
