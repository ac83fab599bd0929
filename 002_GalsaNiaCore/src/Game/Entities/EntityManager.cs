/*
 * Keeps the game's entities in an EntityCollection and answers queries by cell, renderer layer and
 * entity type. It also keeps a separate list of static entities. SilentEntityManager does the
 * storage: adding an entity attaches it to this manager, and removing one detaches it and disposes
 * it. EntityManager adds messages on the bus it shares with the collection. It publishes the add
 * message after the entities are stored, and the remove message before they are detached and
 * disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Messages;

namespace GalsaNia.Core.Game.Entities {
  public class SilentEntityManager : IEntityManager {

    #region Constants
    // Layer names
    public const string LAYER_GAME_OBJECT = "GameObject";
    public const string LAYER_GROUND = "Ground";
    /// <summary>
    /// Layer strings are compared with == against each entity's Renderer.Layer, so they must match
    /// exactly.
    /// </summary>
    public const string LAYER_AGENT = "Agent";  
    #endregion // Constants

    #region Members

    #region Private Members
    private readonly EntityCollection _entities;
    /// <summary>
    /// Kept apart from _entities: nothing here attaches these entities to the manager, queries them
    /// by cell or type, or publishes messages for them.
    /// </summary>
    private readonly List<GameEntity> _staticEntities;
    [NonSerialized] private bool _disposed;
    #endregion // Private Members

    
    #endregion // Members

    #region Constructors
    public SilentEntityManager(IMessageBus messageBus) {
      _entities = new EntityCollection(messageBus);
      _staticEntities = new List<GameEntity>();
    }
    #endregion // Constructors

    #region IEntityManager Implementation

    public void AddEntity(GameEntity entity) {
      // Reads entity.Renderer.Layer, so the entity needs a renderer before it is added.
      AddEntities(Enumerable.Repeat(entity, 1), entity.Renderer.Layer);
    }

    public void RemoveEntity(GameEntity entity) {
      RemoveEntities(Enumerable.Repeat(entity, 1));
    }

    /// <summary>
    /// The base version ignores layer; only EntityManager passes it on in its message.
    /// </summary>
    public virtual void AddEntities(IEnumerable<GameEntity> entities, string layer = LAYER_GAME_OBJECT) {
      foreach (var each in entities) {
        each.EntityManager = this;
        _entities.Add(each);
      }
    }

    public virtual void RemoveEntities(IEnumerable<GameEntity> entities) {
      foreach (var each in entities) {
        _entities.Remove(each);
        // Setting null makes the entity fall back to its null manager, and its manager-listener
        // modules are told about this manager as the old one. Disposal comes last.
        each.EntityManager = null;
        each.Dispose();
      }
    }
 
    public IEnumerable<GameEntity> GetNonGroundEntitiesAt(Cell cell, bool ignoreAgents = false) {
      // GameObject-layer entities only; agents are left out.
      if (ignoreAgents)
        return _entities.GetEntitiesOccupying(cell.X, cell.Y).Where(each => each.Renderer.Layer == LAYER_GAME_OBJECT);

      // Agents are not found through the occupancy lookup. All agent-layer entities are scanned,
      // and those whose Spatial.Cell equals the cell are kept. The first part already filters to
      // GameObject, so an agent is never listed twice.
      return _entities
                .GetEntitiesOccupying(cell.X, cell.Y).Where(each => each.Renderer.Layer == LAYER_GAME_OBJECT)
                .Concat(_entities.GetEntitiesOfRendererLayer(LAYER_AGENT).Where(each => each.Spatial.Cell == cell));
    }

    public IEnumerable<GameEntity> GetLayerEntitiesAt(Cell cell, string layerName) {
      return _entities
        .GetEntitiesOccupying(cell.X, cell.Y)
        .Where(each => each.Renderer.Layer == layerName);
    }

    /// <summary>
    /// Keeps occupants that have an ITemplateNameProviderModule whose GameEntityType is in types.
    /// Occupants without that module are skipped.
    /// </summary>
    public IEnumerable<GameEntity> GetNonGroundEntitiesAtOfTypes(Cell cell, params GameEntityType[] types) {
      return _entities
        .GetEntitiesOccupying(cell.X, cell.Y)
        .Where(entity => entity.HasModule<ITemplateNameProviderModule>() && types.Contains(entity.GetModule<ITemplateNameProviderModule>().GameEntityType));
    }


    /// <summary>
    /// The Spatial.Cell test keeps only ground entities anchored at this cell. SingleOrDefault
    /// returns null for none and throws if two match.
    /// </summary>
    public GameEntity GetGroundEntity(Cell cell) {
      return _entities
        .GetEntitiesOccupying(cell.X, cell.Y)
        .Where(each => each.Renderer.Layer == LAYER_GROUND && each.Spatial.Cell == cell)
        .SingleOrDefault();
    }


    public IEnumerable<GameEntity> GetEntitiesOfRendererLayer(string layer) {
      return _entities.GetEntitiesOfRendererLayer(layer);
    }

    public IEnumerable<GameEntity> GetEntities() {
      // Returns the live collection, so enumerating it while adding or removing entities sees the
      // change.
      return _entities;
    }

    public IEnumerable<GameEntity> GetEntitiesOfType(GameEntityType type) {
      return _entities.GetEntitiesOfTypeName(type);
    }

    /// <summary>
    /// Builds the list eagerly. A type passed twice yields its entities twice.
    /// </summary>
    public IEnumerable<GameEntity> GetEntitiesOfTypes(params GameEntityType[] types) {
      List<GameEntity> list = new List<GameEntity>();
      foreach (var type in types)
        list.AddRange(_entities.GetEntitiesOfTypeName(type));
      return list;
    }



    #endregion // IEntityManager Implementation

    #region IDisposable Implmentation

    public void Dispose() {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// The finalizer path only sets the flag; the collection is disposed only by an explicit
    /// Dispose.
    /// </summary>
    protected virtual void Dispose(bool explicitCall) {
      if (_disposed) return;
      if (explicitCall) {
        _entities.Dispose();

      }
      _disposed = true;
    }

    ~SilentEntityManager() {
      Dispose(false);
    }

    #endregion // IDisposable Implementation

    #region Implementation of IEntityManager

    public IEnumerable<GameEntity> GetStaticEntities() {
      return _staticEntities;
    }

    /// <summary>
    /// List semantics: duplicates are allowed, and Remove drops only the first occurrence.
    /// </summary>
    public void AddStaticEntity(GameEntity entity) {
      _staticEntities.Add(entity);
    }

    public void RemoveStaticEntity(GameEntity entity) {
      _staticEntities.Remove(entity);
    }

    #endregion
  }


  public class EntityManager : SilentEntityManager {
    private readonly IMessageBus _messageBus;

    public EntityManager(IMessageBus messageBus) : base(messageBus) {
      _messageBus = messageBus;
    }

    public override void AddEntities(IEnumerable<GameEntity> entities, string layer = "GameObject") {
      // The input is turned into an array once, so a lazy sequence is enumerated a single time,
      // and the message carries the same entities that were added.
      IEnumerable<GameEntity> entArr = entities as GameEntity[] ?? entities.ToArray();
      base.AddEntities(entArr, layer);
      _messageBus.Publish(new EntitiesAddedMessage(this, entArr, layer));
    }

    public override void RemoveEntities(IEnumerable<GameEntity> entities) {
      IEnumerable<GameEntity> entArr = entities as GameEntity[] ?? entities.ToArray();
      // Published before removal, so subscribers still see the entities in the collection and not
      // yet disposed.
      _messageBus.Publish(new EntitiesRemovedMessage(this, entArr));
      base.RemoveEntities(entArr);
    }
  }
}
