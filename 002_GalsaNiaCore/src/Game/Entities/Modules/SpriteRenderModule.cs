namespace GalsaNia.Core.Game.Entities.Modules {
  /// <summary>
  /// Names the sprite, layer and visual state of an entity; the views draw from it.
  /// </summary>
  public class SpriteRenderModule : IRenderModule {
    public GameEntity Owner { get; set; }
    public string Layer { get; set; }
    public string SpriteName { get; set; }
    public string State { get; set; }
  }
}
