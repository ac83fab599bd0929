using System.Collections.Generic;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Agents;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Paths
{
    /// <summary>
    /// Walks the character from path cell to path cell of its group, preferring the neighbour it
    /// has not visited for the longest time. A character off the network walks to its nearest cell.
    /// </summary>
    public class StrollBehaviour : IAgentBehaviour
    {
        private readonly PathNetwork _pathNetwork;
        private readonly int _pathGroup;
        private readonly float _speed;

        public StrollBehaviour(PathNetwork pathNetwork, int pathGroup, float speed)
        {
            _pathNetwork = pathNetwork;
            _pathGroup = pathGroup;
            _speed = speed;
        }

        public void FillQueue(Queue<IBehaviourJob> AnimationJobs, GameEntity Owner, float dtime)
        {
            if (AnimationJobs.Count > 0 || _pathNetwork == null)
            {
                return;
            }

            var currentCell = Owner.Spatial.Cell;
            _pathNetwork.VisitCell(currentCell, Owner);

            var nextCell = _pathNetwork.GetLeastVisitedCell(_pathNetwork.GetNextCells(currentCell, _pathGroup), Owner);
            if (nextCell == null && !_pathNetwork.IsNode(currentCell))
            {
                nextCell = _pathNetwork.GetNearestCell(currentCell, _pathGroup);
            }

            if (nextCell != null)
            {
                AnimationJobs.Enqueue(new MoveToJob(new Vector2(nextCell.X, nextCell.Y), _speed, false));
            }
        }
    }
}
