/*
 * A game object assembled from modules held in an untyped list. Spatial and Renderer are kept in
 * their own fields and are not part of that list. Setting EntityManager or CurrentState notifies
 * every module that implements the matching listener interface. Module lookups match by runtime
 * type, so an interface or base type finds implementing modules. Disposing disposes the modules,
 * detaches them from the entity and clears the list before the manager and renderer are released.
 * A private null-object manager stands in whenever no real manager is set.
 */
using System;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Core.Messages;
using System.Collections.Generic;
using System.Linq;

// ReSharper disable ArrangeAccessorOwnerBody

namespace GalsaNia.Core.Game.Entities {
  public class GameEntity : IDisposable {

    #region Members
    #region Public Members
    /// <summary>
    /// Incremented in the constructor and decremented only in the finalizer, so it counts instances
    /// not yet finalized. Dispose does not change it.
    /// </summary>
    public static int InstanceCount;
    #endregion // Public Members

    #region Private Members
    private ISpatialModule _spatial;
    private IRenderModule _renderer;
    private readonly List<object> _modules = new List<object>();
    [NonSerialized]
    private bool _disposed;
    /// <summary>
    /// Never null: the setter replaces null with a fresh NullEntityManager, so callers can use
    /// EntityManager without checking.
    /// </summary>
    private IEntityManager _entityManager = new NullEntityManager();
    private GameEntityState _currentState = GameEntityState.Undefined;
    #endregion // Private Members
    #endregion // Members

    #region Constructors
    public GameEntity() {
      InstanceCount ++;
    }
    #endregion // Constructors

    #region Public Properties

    public ISpatialModule Spatial {
      get { return _spatial; }
      set { _spatial = value; }
    }

    public IRenderModule Renderer {
      get { return _renderer; }
      set {
        _renderer = value;
        // Links the renderer back to this entity; setting null leaves the old renderer's Owner
        // unchanged.
        if (_renderer != null) _renderer.Owner = this;
      }
    }

    public IEntityManager EntityManager {
      get { return _entityManager; }
      set {
        IEntityManager oldManager = _entityManager;
        _entityManager = value ?? (new NullEntityManager()); // Null safe
        // Listeners receive the previous manager; the new one is available through EntityManager.
        // They are called even when the value did not change.
        foreach (var module in _modules.OfType<IGameEntityManagerListener>()) {
          module.OnNewEntityManager(oldManager);
        }
      }
    }

    public GameEntityState CurrentState {
      get { return _currentState; }
      set {
        GameEntityState oldState = _currentState;
        _currentState = value;
        // Every assignment notifies listeners, including one that sets the same state again.
        foreach (var module in _modules.OfType<IGameEntityStateListener>()) {
          module.OnEntityStateChanged(oldState, _currentState);
        }
      }
    }

    #endregion // Public Properties

    #region Public Methods

    /// <summary>
    /// Accepts any object, and the same module can be added twice. Only IGameEntityModule instances
    /// get Owner set.
    /// </summary>
    public void AddModule(object module) {
      if (module is IGameEntityModule ) {
        (module as IGameEntityModule).Owner = this;    
      }
      _modules.Add(module);
    }

    public bool HasModule(Type t) {
      foreach (var entry in _modules) {
        // IsInstanceOfType matches subclasses and implemented interfaces, not just the exact type.
        if (t.IsInstanceOfType(entry)) return true;
      }
      return false;
    }

    public bool HasModule<T>() {
      return HasModule(typeof (T));
    }

    public IEnumerable<T> GetModules<T>() {
      return _modules.OfType<T>();
    }

    /// <summary>
    /// Returns the first matching module in insertion order, or default(T) (null for reference
    /// types) when none matches.
    /// </summary>
    public T GetModule<T>() {
      foreach (var each in _modules) {
        if (typeof(T).IsInstanceOfType(each)) {
          return (T)each;
        }
      }
      return default(T);
    }

    public void RemoveModules<T>() {
      // Enumerates the list lazily and does not change it inside the loop; the matching modules
      // are removed only afterwards, by RemoveAll.
      foreach (var each in GetModules<T>()) {
        // Dispose module if it's disposable.
        if (each is IDisposable) ((IDisposable)each).Dispose();
        // and Uninstall if it's a module
        if (each is IGameEntityModule)((IGameEntityModule)each).Owner = null;
      }
      _modules.RemoveAll((module) => typeof (T).IsInstanceOfType(module));
    }

    #endregion // Public Methods

    #region IDisposable implementation

    public void Dispose() {
      Dispose(true);

    }

    /// <summary>
    /// The disposed flag makes repeated calls no-ops. The finalizer path skips all cleanup.
    /// </summary>
    protected virtual void Dispose(bool explicitCall) {
      if (_disposed) return;
      if (explicitCall) {
        foreach (var each in _modules.OfType<IDisposable>()) each.Dispose();
        foreach (var each in _modules.OfType<IGameEntityModule>()) each.Owner = null;
        _modules.Clear();
        // Runs after _modules is cleared, so no manager-listener module is notified during
        // disposal. This does not remove the entity from its manager's collection.
        EntityManager = null;
        Renderer = null;
        Spatial = null;
      }
      _disposed = true;
    }

    ~GameEntity() {
      InstanceCount --;
      Dispose(false);
    }

    #endregion // IDisposable implementation

    #region Inner Classes

    /// <summary>
    /// Null object: queries return empty sequences or null, and mutating calls do nothing.
    /// </summary>
    private class NullEntityManager : IEntityManager {
      public void AddEntity(GameEntity ent) {
        
      }

      public IEnumerable<GameEntity> GetEntitiesOfRendererLayer(string layer) {
        return Enumerable.Empty<GameEntity>();
      }

      public IEnumerable<GameEntity> GetEntities() {
        return Enumerable.Empty<GameEntity>();
      }

      public void AddEntities(IEnumerable<GameEntity> entities, string layer) {
        
      }

      public void RemoveEntities(IEnumerable<GameEntity> entities) {
        
      }

      public void RemoveAllEntities() {
        
      }

      public IEnumerable<GameEntity> GetEntitiesOfType(GameEntityType type) {
        return GetEntities();
      }

      public GameEntity GetGroundEntity(Cell cell) {
        return null;
      }

      public IEnumerable<GameEntity> GetNonGroundEntitiesAt(Cell cell, bool ignoreAgents = false) {
        return GetEntities();
      }

      public IEnumerable<GameEntity> GetLayerEntitiesAt(Cell cell, string layerName) {
        return GetEntities();
      }

      public IEnumerable<GameEntity> GetNonGroundEntitiesAtOfTypes(Cell cell, params GameEntityType[] types) {
        return GetEntities();
      }


      public void RemoveEntity(GameEntity entity) {
        
      }

      public void Dispose() {
        
      }

      public void AddStaticEntity(GameEntity entity) {
        
      }

      public void RemoveStaticEntity(GameEntity entity) {
        
      }

      public IEnumerable<GameEntity> GetStaticEntities() {
        return Enumerable.Empty<GameEntity>();
      }

      public IEnumerable<GameEntity> GetEntitiesOfTypes(params GameEntityType[] types) {
        return Enumerable.Empty<GameEntity>();
      }
    }

    #endregion // Inner Classes

  }
}
