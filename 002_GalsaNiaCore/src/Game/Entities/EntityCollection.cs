using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Messages;

namespace GalsaNia.Core.Game.Entities {
  /// <summary>
  /// The entities of an entity manager in the order they were added. Lookups by cell read each
  /// entity's current Spatial.OccupiedCells, so a move needs no bookkeeping here.
  /// </summary>
  public class EntityCollection : IEnumerable<GameEntity>, IDisposable {
    private readonly List<GameEntity> _entities = new List<GameEntity>();

    public EntityCollection(IMessageBus messageBus) {
    }

    /// <summary>
    /// Duplicates are not checked; an entity added twice is enumerated twice and needs two Remove
    /// calls.
    /// </summary>
    public void Add(GameEntity entity) {
      _entities.Add(entity);
    }

    public void Remove(GameEntity entity) {
      _entities.Remove(entity);
    }

    public IEnumerable<GameEntity> GetEntitiesOccupying(int x, int y) {
      var cell = Cell.GetCell(x, y);
      // Scans every entity on each call. The result is a list copy, so callers may add or remove
      // entities while going through it.
      return _entities.Where(each => each.Spatial != null && each.Spatial.OccupiedCells.Contains(cell)).ToList();
    }

    public IEnumerable<GameEntity> GetEntitiesOfRendererLayer(string layer) {
      return _entities.Where(each => each.Renderer != null && each.Renderer.Layer == layer).ToList();
    }

    public IEnumerable<GameEntity> GetEntitiesOfTypeName(GameEntityType type) {
      return _entities.Where(each => {
        var provider = each.GetModule<ITemplateNameProviderModule>();
        // Entities with no ITemplateNameProviderModule are never matched.
        return provider != null && type.Equals(provider.GameEntityType);
      }).ToList();
    }

    /// <summary>
    /// Enumerates the live list; adding or removing during the loop throws.
    /// </summary>
    public IEnumerator<GameEntity> GetEnumerator() {
      return _entities.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator() {
      return GetEnumerator();
    }

    /// <summary>
    /// Only empties the collection; the entities themselves are not disposed.
    /// </summary>
    public void Dispose() {
      _entities.Clear();
    }
  }
}
