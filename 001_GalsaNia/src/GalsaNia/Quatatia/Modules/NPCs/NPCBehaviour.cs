/*
 * Makes an NPC wander a path network by refilling its agent job queue whenever that queue is
 * empty. Each refill first rolls a walk-variation chance, then an idle chance. It queues either a
 * move job to the centre of a chosen cell or an idle animation toward one. SelectCell picks that
 * cell. It prefers the network's right-hand-traffic choice, which uses the previous cell kept in
 * _lastCell. Otherwise it takes a random neighbour, and with no neighbours the nearest path cell.
 * One static Random is shared by all instances.
 */
using System;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Paths;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.NPCs
{
    public class NPCBehaviour : IAgentBehaviour
    {
        readonly PathNetwork _pathNetwork;
        readonly int _pathGroups;
        readonly float _idleProbability;
        readonly float _walkVariationProbabilty;
        readonly float _moveSpeed;

        Cell _lastCell;

        public bool Initialized;
        static readonly System.Random _random = new System.Random();

        public NPCBehaviour(PathNetwork pathNetwork, int pathGroups, float idleProbability, float walkVariationProbabilty, float moveSpeed)
        {
            _pathNetwork = pathNetwork;
            _pathGroups = pathGroups;
            _idleProbability = idleProbability;
            _walkVariationProbabilty = walkVariationProbabilty;
            _moveSpeed = moveSpeed;
        }

        public void FillQueue(System.Collections.Generic.Queue<IBehaviourJob> AnimationJobs, GameEntity Owner, float dtime)
        {
            // On the first call only, an owner still at cell (0,0) is moved to a random path cell
            // through NPCFactory, using the same -100 path group.
            if(!Initialized)
            {
                if (Owner.Spatial.Cell == Cell.GetCell(0,0))
                {
                    ServiceLocator.Instance.GetService<NPCFactory>().MoveCharacterToRandomPathCell(Owner, -100);
                }
                Initialized = true;
            }

            // Jobs are planned only when the queue is empty, so each refill adds at most one job.
            if (AnimationJobs.Count == 0)
            {
                var currentCell = Owner.Spatial.Cell;

                // On the first refill the previous cell is taken to be the current one.
                if (_lastCell == null)
                    _lastCell = currentCell;

                // NextDouble lies in [0,1), so this is true with roughly the given probability.
                // For example, 0.2 gives about one refill in five.
                var walkVariationState = _random.NextDouble() <= _walkVariationProbabilty;

                if (walkVariationState)
                {
                    var nextCell = SelectCell(currentCell, Owner);

                    if (nextCell != null)
                    {
                        // Cell centre target: cell (3,7) becomes (3.5, 7.5). This branch passes
                        // true as the third argument, and the plain walk below passes false.
                        AnimationJobs.Enqueue(new MoveToJob(new Vector2(nextCell.X + 0.5f, nextCell.Y + 0.5f), _moveSpeed, true));
                    }
                }
                else
                {
                    // Only reached when the variation roll fails, so the real idle share is (1 -
                    // walk) × idle. For example, walk 0.2 and idle 0.5 give 0.4.
                    var idleState = _random.NextDouble() <= _idleProbability;

                    if (idleState)
                    {
                        var idleCell = SelectCell(Owner.Spatial.Cell, Owner);

                        if (idleCell != null)
                        {
                            var idleAnimation = "idle_forward";
                            // "idle" is chosen when the picked cell has a larger X or Y than the
                            // owner's cell. Otherwise "idle_forward" is kept.
                            if (idleCell.Y > Owner.Spatial.Cell.Y || idleCell.X > Owner.Spatial.Cell.X)
                            {
                                idleAnimation = "idle";
                            }

                            AnimationJobs.Enqueue(new SpecialAnimationJob(idleAnimation, idleCell, () => { }, false));
                        }
                    }
                    else
                    {
                        var nextCell = SelectCell(currentCell, Owner);

                        if (nextCell != null)
                        {
                            AnimationJobs.Enqueue(new MoveToJob(new Vector2(nextCell.X + 0.5f, nextCell.Y + 0.5f), _moveSpeed, false));
                        }
                    }
                }

                // Recorded once per refill, so the next SelectCell sees the cell the NPC was in
                // when this job was planned.
                _lastCell = currentCell;
            }
        }

        /// <summary>
        /// May return null when the nearest-cell fallback finds nothing. Every caller skips
        /// enqueuing on null.
        /// </summary>
        Cell SelectCell(Cell currentCell, GameEntity owner)
        {
            var cells = _pathNetwork.GetNextCells(currentCell, _pathGroups);

            if (cells == null || cells.Count() == 0)
            {
                return _pathNetwork.GetNearestCell(currentCell, _pathGroups);
            }

            var rightHandCell = _pathNetwork.GetRightHandTrafficCell(cells, currentCell, _lastCell);

            if (rightHandCell != null)
            {
                return rightHandCell;
            }
            
            // Unity's integer Random.Range excludes its maximum, so with 3 cells the skip is 0, 1
            // or 2. Each neighbour is equally likely.
            return cells.Skip(UnityEngine.Random.Range(0, cells.Count())).First();
        }
    }
}
