/*
 * Ties path network cells to the owning entity's state: every state change except to DESTROYED
 * marks the occupied cells accessible for the stored path groups, while DESTROYED or disposal
 * marks them inaccessible.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Core.Game.Entities;

namespace GalsaNia.Quatatia.Modules.Paths {

    public class PathUnblockerModule : IDisposable, IGameEntityModule, IGameEntityStateListener {

        protected PathNetwork _pathNetwork;
        /// <summary>
        /// Passed through unchanged to SetAccessibleCells, and blocking ignores it.
        /// </summary>
        private int _pathGroups;

        public PathUnblockerModule(PathNetwork pathNetwork, int pathGroups) {

            _pathNetwork = pathNetwork;
            _pathGroups = pathGroups;
        }

        public GameEntity Owner { get; set; }

        public void OnEntityStateChanged(GameEntityState oldState, GameEntityState newState) {

            if (newState == GameEntityState.DESTROYED) {

                BlockPath();
            }
            else {

                UnblockPath();
            }
        }

        /// <summary>
        /// Reads Owner at call time, so Owner must be set before a state change or Dispose reaches
        /// this.
        /// </summary>
        protected virtual IEnumerable<GalsaNia.Core.Game.Cell> GetOccupiedCells() {
            return Owner.Spatial.OccupiedCells;
        }

        protected virtual void BlockPath() {

            _pathNetwork.SetInaccessibleCells(GetOccupiedCells());
        }

        protected virtual void UnblockPath() {

            _pathNetwork.SetAccessibleCells(GetOccupiedCells(), _pathGroups);
        }

        public virtual void Dispose() {

            BlockPath();
        }
    }
}
