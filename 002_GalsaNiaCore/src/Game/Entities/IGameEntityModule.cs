namespace GalsaNia.Core.Game.Entities {
  /// <summary>
  /// A module that knows the entity it is installed on; GameEntity.AddModule sets Owner.
  /// </summary>
  public interface IGameEntityModule {
    GameEntity Owner { get; set; }
  }

  /// <summary>
  /// Told when its entity is handed to another entity manager; the new one is read from the owner.
  /// </summary>
  public interface IGameEntityManagerListener {
    void OnNewEntityManager(IEntityManager oldManager);
  }

  /// <summary>
  /// Told each time its entity's CurrentState is set.
  /// </summary>
  public interface IGameEntityStateListener {
    void OnEntityStateChanged(GameEntityState oldState, GameEntityState newState);
  }

  /// <summary>
  /// Gives the template name and the type of its entity; the entity collection looks entities up
  /// by this type.
  /// </summary>
  public interface ITemplateNameProviderModule {
    string TemplateName { get; }
    GameEntityType GameEntityType { get; }
  }

  /// <summary>
  /// How the entity is drawn: its layer (GameObject, Ground or Agent), sprite and visual state.
  /// </summary>
  public interface IRenderModule : IGameEntityModule {
    string Layer { get; set; }
    string SpriteName { get; set; }
    string State { get; set; }
  }

  /// <summary>
  /// Where the entity stands: its position, the cells of its footprint relative to the position
  /// (LocalCells) and in the park (OccupiedCells). StateRevision rises with every change.
  /// </summary>
  public interface ISpatialModule {
    float X { get; }
    float Y { get; }
    Cell Cell { get; }
    CellSet LocalCells { get; }
    CellSet OccupiedCells { get; }
    bool Flipped { get; }
    int StateRevision { get; }
    void Init(float x, float y, CellSet localCells);
    void Reset(float x, float y, CellSet localCells);
    void MoveTo(Cell cell);
    void MoveTo(float x, float y);
    void Flip();
    Cell ToLocal(Cell cell);
  }
}
