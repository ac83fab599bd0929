/*
 * Keeps an entity's occupied cells out of the path network while the entity is not moving. When
 * the state changes to MOVING, the cells are made accessible again with the configured path
 * groups. Any other state blocks them. Dispose unblocks the cells, and subclasses can change which
 * cells are affected by overriding GetOccupiedCells.
 */
using System.Collections.Generic;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Paths {
  public class PathBlockerModule : IGameEntityModule, IGameEntityStateListener {

    protected PathNetwork _pathNetwork;
    private int _pathGroups;

    public PathBlockerModule(PathNetwork pathNetwork, int pathGroups) {
      _pathNetwork = pathNetwork;
      _pathGroups = pathGroups;
    }

    public GameEntity Owner { get; set; }

    public void OnEntityStateChanged(GameEntityState oldState, GameEntityState newState) {
      // Any state other than MOVING, including a repeat of the same state, blocks the cells again.
      if (newState == GameEntityState.MOVING) {
        UnblockPath();
        return;
      }
      BlockPath();
    }

    protected virtual IEnumerable<Cell> GetOccupiedCells() {
      return Owner.Spatial.OccupiedCells;
    }

    protected virtual void BlockPath() {
      _pathNetwork.SetInaccessibleCells(GetOccupiedCells());
    }

    protected virtual void UnblockPath() {
      _pathNetwork.SetAccessibleCells(GetOccupiedCells(), _pathGroups);
    }

    public virtual void Dispose() {
      UnblockPath();
    }
  }

}
