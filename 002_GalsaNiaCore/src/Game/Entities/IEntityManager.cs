using System;
using System.Collections.Generic;

namespace GalsaNia.Core.Game.Entities {
  /// <summary>
  /// Holds the entities of a park and finds them by cell, renderer layer and type.
  /// </summary>
  public interface IEntityManager : IDisposable {
    void AddEntity(GameEntity entity);
    void RemoveEntity(GameEntity entity);
    void AddEntities(IEnumerable<GameEntity> entities, string layer);
    void RemoveEntities(IEnumerable<GameEntity> entities);
    IEnumerable<GameEntity> GetEntities();
    IEnumerable<GameEntity> GetEntitiesOfRendererLayer(string layer);
    IEnumerable<GameEntity> GetEntitiesOfType(GameEntityType type);
    IEnumerable<GameEntity> GetEntitiesOfTypes(params GameEntityType[] types);
    GameEntity GetGroundEntity(Cell cell);
    /// <summary>
    /// Default values declared here apply to calls made through the interface, whatever default an
    /// implementation declares.
    /// </summary>
    IEnumerable<GameEntity> GetNonGroundEntitiesAt(Cell cell, bool ignoreAgents = false);
    IEnumerable<GameEntity> GetLayerEntitiesAt(Cell cell, string layerName);
    IEnumerable<GameEntity> GetNonGroundEntitiesAtOfTypes(Cell cell, params GameEntityType[] types);
    /// <summary>
    /// Static entities have their own add and remove pair, separate from AddEntity and
    /// RemoveEntity.
    /// </summary>
    IEnumerable<GameEntity> GetStaticEntities();
    void AddStaticEntity(GameEntity entity);
    void RemoveStaticEntity(GameEntity entity);
  }
}
