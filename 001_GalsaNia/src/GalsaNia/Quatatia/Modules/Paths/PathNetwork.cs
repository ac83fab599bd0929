/*
 * Keeps a walkable grid for park movement: each accessible cell becomes a node tagged with a path
 * group, and it links to the neighbours on its four sides only when they share that group. Callers
 * mark cells accessible or inaccessible. Each change rebuilds that cell's edges and clears the
 * cached flood start. FindPath then runs one breadth-first flood per start cell and reuses the
 * stored per-cell records for later targets until the start or the network changes. The same nodes
 * also serve wandering helpers (random cell, least-visited cell, right-hand traffic step). A
 * placement message makes nearby job providers register again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Rewards.Messages;
using GalsaNia.Quatatia.Park;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Paths
{
    public class PathNetwork : IDisposable
    {
        /// <summary>
        /// Group ids kept in NavNode.PathGroup. None means the cell is not a node. Only nodes with
        /// equal ids are ever linked, so each group forms its own graph.
        /// </summary>
        public static class PathGroups
        {
            public const int Paths = -100;
            public const int Enclosures = -101;
            public const int None = 0;

            /// <summary>
            /// Offsets push per-plant and per-enclosure groups into separate ranges. For example,
            /// plant prototype 7 maps to 10007 and enclosure instance 7 maps to 100007.
            /// </summary>
            public const int PlantOffset = 10000;
            public const int EnclosureOffset = 100000;

            public static int GetPlantGroup(int plantPrototypeId)
            {
                return PlantOffset + plantPrototypeId;
            }

            public static int GetEnclosureGroup(int enclosureInstanceId)
            {
                return EnclosureOffset + enclosureInstanceId;
            }
        }

        /// <summary>
        /// One accessible cell: its group, its outgoing edges, and the time each visitor was last
        /// recorded on it.
        /// </summary>
        private class NavNode
        {
            /// <summary>
            /// Outgoing edges only; AddNode adds each direction separately, and IsConnected checks
            /// just this set.
            /// </summary>
            public readonly HashSet<Cell> Connections = new HashSet<Cell>();
            /// <summary>
            /// Written by VisitCell with DateTime.Now and read by GetLeastVisitedCell. Entries are
            /// only added or overwritten here, never removed.
            /// </summary>
            public Dictionary<GameEntity, DateTime> lastVisited;

            public NavNode(int pathGroup)
            {
                PathGroup = pathGroup;
                lastVisited = new Dictionary<GameEntity, DateTime>();
            }

            public int PathGroup { get; set; }

            internal void ConnectTo(Cell cell)
            {
                Connections.Add(cell);
            }

            internal void DisconnectFrom(Cell cell)
            {
                Connections.Remove(cell);
            }
        }

        /// <summary>
        /// Per-cell record from the last flood: best step count from the flood start, and the
        /// predecessor used to walk a path back.
        /// </summary>
        private class FloodNode
        {
            public Cell cell;
            public int cost;
            public FloodNode prev;

            public FloodNode()
            {
            }

            /// <summary>
            /// Keeps the cell so the record can be reused by the next flood. An int.MaxValue cost
            /// marks the cell as not yet reached.
            /// </summary>
            public void Reset()
            {
                cost = int.MaxValue;
                prev = null;
            }
        }

        private readonly IEntityManager _entityManager;
        private IMessageBus _bus;

        /// <summary>
        /// Membership in this map is what makes a cell walkable; every edge and path query starts
        /// here.
        /// </summary>
        private Dictionary<Cell, NavNode> _nodes = new Dictionary<Cell, NavNode>();

        /// <summary>
        /// Flood records live as long as the network. They are reset, not discarded, at each flood,
        /// so cells that were removed keep a stale record.
        /// </summary>
        private Dictionary<Cell, FloodNode> _floodNodes = new Dictionary<Cell, FloodNode>();

        /// <summary>
        /// Drives GetRandomCell and the shuffle in GetLeastVisitedCell. GetRightHandTrafficCell
        /// uses UnityEngine.Random instead.
        /// </summary>
        private System.Random _random;

        /// <summary>
        /// Heading inferred from the last step; GetAdjacentCell turns it into grid offsets
        /// (NorthWest is X-1, SouthEast X+1, NorthEast Y-1, SouthWest Y+1).
        /// </summary>
        private enum Direction
        {
            NorthWest = 0,
            NorthEast = 1,
            SouthWest = 2,
            SouthEast = 3
        }

        private enum Side
        {
            Left = 0,
            Right = 1,
            Front = 2,
            Back = 3
        }


        #region Disposing

        [NonSerialized] private bool _disposed;

        #endregion

        #region Constructor

        /// <summary>
        /// Subscribes at once, so placement messages reach this instance until Dispose releases the
        /// token.
        /// </summary>
        public PathNetwork(IMessageBus messageBus, IEntityManager entityManager)
        {
            _entityManager = entityManager;

            _subscriptions = new[]
            {
                messageBus.Subscribe<PlacementFinishedMessage>(OnPlacementFinished)
            };
            _bus = messageBus;

            _random = new System.Random();
        }


        #endregion

        #region Accessible / Inaccessible Cells

        /// <summary>
        /// Tokens released only by an explicit Dispose.
        /// </summary>
        private MessageSubscriptionToken[] _subscriptions;

        /// <summary>
        /// Each cell is removed and then, unless the group is None, added again. That rebuilds its
        /// edges against the neighbours' current groups, so a cell that changes group drops its
        /// links to the old group.
        /// </summary>
        public void SetAccessibleCells(IEnumerable<Cell> cells, int pathGroup)
        {
            foreach (Cell cell in cells)
            {
                if (_nodes.ContainsKey(cell))
                {
                    _nodes[cell].PathGroup = pathGroup;
                }

                RemoveNode(cell);
                if (pathGroup != PathGroups.None)
                {
                    AddNode(cell, pathGroup);
                }
            }
        }

        public void SetInaccessibleCells(IEnumerable<Cell> cells)
        {
            SetAccessibleCells(cells, PathGroups.None);
        }

        #endregion

        #region Node Management

        /// <summary>
        /// Does nothing for a cell that is already a node, so changing a group must go through
        /// RemoveNode first, as SetAccessibleCells does.
        /// </summary>
        private void AddNode(Cell cell, int pathGroup)
        {
            if (!_nodes.ContainsKey(cell))
            {
                _nodes[cell] = new NavNode(pathGroup);

                // Both directions are tried for every side; ConnectNodes links a pair only when
                // both cells are nodes with the same group.
                ConnectNodes(Cell.GetCell(cell.X, cell.Y - 1), cell);
                ConnectNodes(cell, Cell.GetCell(cell.X, cell.Y - 1));
                ConnectNodes(Cell.GetCell(cell.X, cell.Y + 1), cell);
                ConnectNodes(cell, Cell.GetCell(cell.X, cell.Y + 1));
                ConnectNodes(Cell.GetCell(cell.X - 1, cell.Y), cell);
                ConnectNodes(cell, Cell.GetCell(cell.X - 1, cell.Y));
                ConnectNodes(Cell.GetCell(cell.X + 1, cell.Y), cell);
                ConnectNodes(cell, Cell.GetCell(cell.X + 1, cell.Y));

                // Any change to the graph invalidates the flood records, so the next FindPath
                // floods again.
                ClearCache();
            }
        }

        /// <summary>
        /// Forgets the flood start so FindPath cannot match it and must flood again; the records
        /// themselves are left for Flood to reset.
        /// </summary>
        private void ClearCache()
        {
            _lastFloodStart = null;
        }

        /// <summary>
        /// Removes the edges pointing in from the four neighbours as well as the node's own, so no
        /// neighbour keeps a link to a cell that is gone.
        /// </summary>
        private void RemoveNode(Cell cell)
        {
            if (_nodes.ContainsKey(cell))
            {
                DisonnectNodes(Cell.GetCell(cell.X, cell.Y - 1), cell);
                DisonnectNodes(cell, Cell.GetCell(cell.X, cell.Y - 1));
                DisonnectNodes(Cell.GetCell(cell.X, cell.Y + 1), cell);
                DisonnectNodes(cell, Cell.GetCell(cell.X, cell.Y + 1));
                DisonnectNodes(Cell.GetCell(cell.X - 1, cell.Y), cell);
                DisonnectNodes(cell, Cell.GetCell(cell.X - 1, cell.Y));
                DisonnectNodes(Cell.GetCell(cell.X + 1, cell.Y), cell);
                DisonnectNodes(cell, Cell.GetCell(cell.X + 1, cell.Y));

                _nodes.Remove(cell);

                ClearCache();
            }
        }

        #endregion

        #region Edge Management

        /// <summary>
        /// One-way edge from cell to cell2. It is added only when both are nodes in the same group.
        /// </summary>
        private void ConnectNodes(Cell cell, Cell cell2)
        {
            if (_nodes.ContainsKey(cell) && _nodes.ContainsKey(cell2) &&
                _nodes[cell].PathGroup == _nodes[cell2].PathGroup)
            {
                _nodes[cell].ConnectTo(cell2);
            }
        }

        /// <summary>
        /// Checks no group, so an edge is removed whatever the groups of its two ends.
        /// </summary>
        private void DisonnectNodes(Cell cell, Cell cell2)
        {
            if (_nodes.ContainsKey(cell) && _nodes.ContainsKey(cell2))
            {
                _nodes[cell].DisconnectFrom(cell2);
            }
        }

        #endregion

        #region Path Finding

        /// <summary>
        /// Picks uniformly among nodes of one group, or returns null when the group has none. The
        /// filter is walked twice (once to count, once to skip), so each call costs time in
        /// proportion to all nodes.
        /// </summary>
        public Cell GetRandomCell(int pathGroup = PathGroups.Paths)
        {
            IEnumerable<KeyValuePair<Cell, NavNode>> nodes =
                _nodes.Where(n => n.Value.PathGroup == pathGroup);
            int count = nodes.Count();
            if (count == 0)
            {
                return null;
            }

            return nodes.Skip(_random.Next(count)).First().Key;
        }

        public int GetNodeCount(int pathGroup)
        {
            IEnumerable<KeyValuePair<Cell, NavNode>> nodes =
                _nodes.Where(n => n.Value.PathGroup == pathGroup);
            return nodes.Count();
        }

        /// <summary>
        /// Chooses the next cell for an entity that moved from lastCell to currentCell, taken only
        /// from allPossibleCells. The order of preference is the side/front pair, then the other
        /// side, and last the cell behind. It returns null when the list is empty, either cell is
        /// null, or no candidate is in the list.
        /// </summary>
        public Cell GetRightHandTrafficCell(IEnumerable<Cell> allPossibleCells, Cell currentCell, Cell lastCell)
        {
            if (allPossibleCells.Count() == 0 || currentCell == null || lastCell == null)
            {
                return null;
            }

            Cell newCell;

            Direction direction;

            // Heading comes from the step just taken. X is compared before Y; when lastCell equals
            // currentCell no branch matches and the heading falls to SouthWest.
            if (lastCell.X > currentCell.X)
            {
                direction = Direction.NorthWest;
            }
            else if (lastCell.X < currentCell.X)
            {
                direction = Direction.SouthEast;
            }
            else if (lastCell.Y > currentCell.Y)
            {
                direction = Direction.NorthEast;
            }
            else
            {
                direction = Direction.SouthWest;
            }

            // The variable leftCell holds the Side.Right neighbour, and rightCell below holds the
            // Side.Left neighbour.
            Cell leftCell = HasCell(allPossibleCells, GetAdjacentCell(currentCell, direction, Side.Right));
            Cell frontCell = HasCell(allPossibleCells, GetAdjacentCell(currentCell, direction, Side.Front));

            // Stays true when there is no leftCell, so the parity test below only runs when that
            // neighbour exists.
            bool isRightDirectLeft = true;

            // Die Zellen in Blickrichtung sind nicht aligned. Wir müssen abhängig von unserer aktuellen Blickrichtung schräg nach links (oder rechts) gehen.
            if (leftCell != null)
            {
                // The leftCell neighbour is kept only when the X and Y parities of the current
                // cell and that neighbour match the pattern set for the heading. For example,
                // heading SouthEast from (4,3) to (4,4) passes, while heading SouthEast from (3,3)
                // fails because X is odd.
                if (direction == Direction.SouthEast)
                {
                    isRightDirectLeft = currentCell.X % 2 == 0 && leftCell.X % 2 == 0 && currentCell.Y % 2 == 1 &&
                                        leftCell.Y % 2 == 0;
                }
                else if (direction == Direction.NorthEast)
                {
                    isRightDirectLeft = currentCell.X % 2 == 1 && leftCell.X % 2 == 0 && currentCell.Y % 2 == 1 &&
                                        leftCell.Y % 2 == 1;
                }
                else if (direction == Direction.NorthWest)
                {
                    isRightDirectLeft = currentCell.X % 2 == 1 && leftCell.X % 2 == 1 && currentCell.Y % 2 == 0 &&
                                        leftCell.Y % 2 == 1;
                }
                else
                {
                    isRightDirectLeft = currentCell.X % 2 == 0 && leftCell.X % 2 == 1 && currentCell.Y % 2 == 0 &&
                                        leftCell.Y % 2 == 0;
                }

                if (!isRightDirectLeft)
                {
                    leftCell = null;
                }
            }


            // Range(0, 100) with ints yields 0 to 99, so "<= 50" picks the first option 51 times
            // in 100.
            if (leftCell != null && frontCell != null)
            {
                newCell = UnityEngine.Random.Range(0, 100) <= 50 ? leftCell : frontCell;
            }
            else
            {
                // Reached when leftCell or frontCell is missing.
                Cell rightCell = HasCell(allPossibleCells, GetAdjacentCell(currentCell, direction, Side.Left));

                // With nothing ahead, a side cell is used: a near coin flip if leftCell also
                // exists, else rightCell.
                if (rightCell != null && frontCell == null)
                {
                    if (leftCell != null)
                    {
                        newCell = UnityEngine.Random.Range(0, 100) <= 50 ? leftCell : rightCell;
                    }
                    else
                    {
                        newCell = rightCell;
                    }
                }
                else
                {
                    // A parity rejection of leftCell adds a chance of taking rightCell over
                    // frontCell. Otherwise the entity goes straight, and that result may be null.
                    if (!isRightDirectLeft)
                    {
                        newCell = UnityEngine.Random.Range(0, 100) <= 50 ? frontCell : rightCell;
                    }
                    else
                    {
                        newCell = frontCell;
                    }
                }
            }

            if (newCell == null)
            {
                // Es gibt keine Kreuzung / Abzweigung auf die wir laufen können. Dann gehts eben zurück.
                newCell = HasCell(allPossibleCells, GetAdjacentCell(currentCell, direction, Side.Back));
            }

            return newCell;
        }

        /// <summary>
        /// Maps a heading and a side to one of the four neighbours. Front and Back are opposite
        /// offsets on the same axis, and Left and Right use the other axis.
        /// </summary>
        private Cell GetAdjacentCell(Cell currentCell, Direction dir, Side side)
        {
            switch (side)
            {
                case Side.Left:
                    switch (dir)
                    {
                        case Direction.NorthWest:
                            return Cell.GetCell(currentCell.X, currentCell.Y + 1);
                        case Direction.SouthEast:
                            return Cell.GetCell(currentCell.X, currentCell.Y - 1);
                        case Direction.NorthEast:
                            return Cell.GetCell(currentCell.X - 1, currentCell.Y);
                        case Direction.SouthWest:
                            return Cell.GetCell(currentCell.X + 1, currentCell.Y);
                    }

                    break;
                case Side.Right:
                    switch (dir)
                    {
                        case Direction.NorthWest:
                            return Cell.GetCell(currentCell.X, currentCell.Y - 1);
                        case Direction.SouthEast:
                            return Cell.GetCell(currentCell.X, currentCell.Y + 1);
                        case Direction.NorthEast:
                            return Cell.GetCell(currentCell.X + 1, currentCell.Y);
                        case Direction.SouthWest:
                            return Cell.GetCell(currentCell.X - 1, currentCell.Y);
                    }

                    break;
                case Side.Front:
                    switch (dir)
                    {
                        case Direction.NorthWest:
                            return Cell.GetCell(currentCell.X - 1, currentCell.Y);
                        case Direction.SouthEast:
                            return Cell.GetCell(currentCell.X + 1, currentCell.Y);
                        case Direction.NorthEast:
                            return Cell.GetCell(currentCell.X, currentCell.Y - 1);
                        case Direction.SouthWest:
                            return Cell.GetCell(currentCell.X, currentCell.Y + 1);
                    }

                    break;
                case Side.Back:
                    switch (dir)
                    {
                        case Direction.NorthWest:
                            return Cell.GetCell(currentCell.X + 1, currentCell.Y);
                        case Direction.SouthEast:
                            return Cell.GetCell(currentCell.X - 1, currentCell.Y);
                        case Direction.NorthEast:
                            return Cell.GetCell(currentCell.X, currentCell.Y + 1);
                        case Direction.SouthWest:
                            return Cell.GetCell(currentCell.X, currentCell.Y - 1);
                    }

                    break;
            }

            return null;
        }

        /// <summary>
        /// Returns the list's own element with matching coordinates, or null. The membership test
        /// uses Contains, and the returned element is then found by X and Y.
        /// </summary>
        private Cell HasCell(IEnumerable<Cell> cells, Cell cellToCheck)
        {
            if (cells.Contains(cellToCheck))
            {
                return cells.First(c => c.X == cellToCheck.X && c.Y == cellToCheck.Y);
            }

            return null;
        }


        /// <summary>
        /// Every cell passed in must be a node, because _nodes is read with the indexer. Returns
        /// null for an empty sequence.
        /// </summary>
        public Cell GetLeastVisitedCell(IEnumerable<Cell> cells, GameEntity visitor)
        {
            int count = cells.Count();
            if (count == 0)
            {
                return null;
            }

            // In-place Fisher–Yates shuffle on a copy, so ties among unvisited cells are settled
            // at random.
            List<Cell> shuffledCells = new List<Cell>(cells);

            for (int i = shuffledCells.Count - 1; i > 0; i--)
            {
                int k = _random.Next(i + 1);
                Cell value = shuffledCells[i];
                shuffledCells[i] = shuffledCells[k];
                shuffledCells[k] = value;
            }

            // A cell this visitor never visited always replaces the current pick. Among cells all
            // visited, the earliest time wins. For example, with A at 10:00, B at 09:00 and C
            // never visited, the result is C; without C it is B.
            Cell min = shuffledCells.FirstOrDefault();
            foreach (Cell cell in shuffledCells)
            {
                // When the current pick is unvisited and this cell is visited, neither branch
                // fires, so an unvisited pick is never displaced by a visited one.
                if (_nodes[cell].lastVisited.ContainsKey(visitor) && _nodes[min].lastVisited.ContainsKey(visitor))
                {
                    if (_nodes[cell].lastVisited[visitor].CompareTo(_nodes[min].lastVisited[visitor]) < 0)
                    {
                        min = cell;
                    }
                }
                else if (!_nodes[cell].lastVisited.ContainsKey(visitor))
                {
                    min = cell;
                }
            }

            return min;
        }

        public bool IsNode(Cell cell)
        {
            return _nodes.ContainsKey(cell);
        }


        /// <summary>
        /// Checks the outgoing edge only, and returns false when from is not a node.
        /// </summary>
        public bool IsConnected(Cell from, Cell to)
        {
            if (!_nodes.ContainsKey(from))
            {
                return false;
            }

            return _nodes[from].Connections.Contains(to);
        }

        /// <summary>
        /// Visits to cells that are not nodes are dropped.
        /// </summary>
        public void VisitCell(Cell visited, GameEntity visitor)
        {
            if (_nodes.ContainsKey(visited))
            {
                _nodes[visited].lastVisited[visitor] = DateTime.Now;
            }
        }

        /// <summary>
        /// Measures straight Manhattan distance, not path length. It skips cellFrom itself, and on
        /// ties keeps the first node met while iterating. Returns null when the group has no other
        /// node. For example, from (2,2), a node at (3,4) scores 3.
        /// </summary>
        public Cell GetNearestCell(Cell cellFrom, int pathGroup)
        {
            Cell nearestCell = null;
            int minDist = int.MaxValue;
            foreach (KeyValuePair<Cell, NavNode> kv in _nodes)
            {
                if (kv.Value.PathGroup != pathGroup)
                {
                    continue;
                }

                Cell navCell = kv.Key;
                if (navCell == cellFrom)
                {
                    continue;
                }

                int dist = Math.Abs(navCell.X - cellFrom.X) + Math.Abs(navCell.Y - cellFrom.Y);
                if (dist < minDist)
                {
                    minDist = dist;
                    nearestCell = navCell;
                }
            }

            return nearestCell;
        }

        /// <summary>
        /// Returns no cells when cell is not a node or belongs to another group. Otherwise it
        /// returns the node's own connection set, which changes as edges are added or removed.
        /// </summary>
        internal IEnumerable<Cell> GetNextCells(Cell cell, int pathGroup)
        {
            if (!_nodes.ContainsKey(cell) || _nodes[cell].PathGroup != pathGroup)
            {
                return Enumerable.Empty<Cell>();
            }

            return _nodes[cell].Connections;
        }

        #endregion

        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }


        /// <summary>
        /// Subscriptions are released only on an explicit call. The finalizer path just sets the
        /// flag, and a second Dispose returns at once.
        /// </summary>
        protected virtual void Dispose(bool explicitCall)
        {
            if (_disposed)
            {
                return;
            }

            if (explicitCall)
            {
                for (int index = 0; index < _subscriptions.Length; index++)
                {
                    _subscriptions[index].Dispose();
                }
            }

            _disposed = true;
        }

        ~PathNetwork()
        {
            Dispose(false);
        }

        #endregion

        /// <summary>
        /// Looks up the entity manager through ServiceLocator on every message.
        /// </summary>
        private void OnPlacementFinished(PlacementFinishedMessage msg)
        {
            IEntityManager entityManager = ServiceLocator.Instance.GetService<IInstanceManager>().Current.EntityManager;

            // Square window: an entity qualifies when both |dx| and |dy| to the placed cell are at
            // most 15. An entity at (20,20) qualifies for a placement at (35,5) but not at
            // (36,20).
            int radius = 15;

            foreach (GameEntity animal in entityManager.GetEntitiesOfRendererLayer("GameObject").Where(
                each => each.HasModule<JobProviderModule>()
                        && msg.Cell.X >= each.Spatial.Cell.X - radius && msg.Cell.X <= each.Spatial.Cell.X + radius
                        && msg.Cell.Y >= each.Spatial.Cell.Y - radius &&
                        msg.Cell.Y <= each.Spatial.Cell.Y + radius))
            {
                animal.GetModule<JobProviderModule>().ReRegister();
            }
        }

        #region Pahfinding

        /// <summary>
        /// Creates a cell's flood record on first use; after that the same object is returned and
        /// reused by later floods.
        /// </summary>
        private FloodNode GetFloodNode(Cell cell)
        {
            if (!_floodNodes.ContainsKey(cell))
            {
                _floodNodes[cell] = new FloodNode
                {
                    cell = cell,
                    cost = int.MaxValue,
                    prev = null
                };
            }

            return _floodNodes[cell];
        }

        /// <summary>
        /// Returns the cells from from to to, both included, or null when to was not reached.
        /// Consecutive calls with the same start reuse one flood.
        /// </summary>
        public IEnumerable<Cell> FindPath(Cell from, Cell to, int pathGroup)
        {
            // The start is returned alone without flooding, because its record never has a
            // predecessor and the lookup below would return null.
            if (from == to)
            {
                return new[] {from};
            }

            if (from != _lastFloodStart)
            {
                Flood(from);
            }

            FloodNode toNode;
            // A null predecessor means either "not reached in this flood" or "this is the start
            // itself"; the start was handled above.
            if (_floodNodes.TryGetValue(to, out toNode) && toNode.prev != null)
            {
                List<Cell> path = new List<Cell>();
                path.Add(to);

                // Walks predecessors from the target back to the start, whose prev is null. For
                // example, a flood A→B→C with to = C collects [C, B, A] and reverses it to [A, B,
                // C].
                for (FloodNode node = toNode.prev; node != null; node = node.prev)
                {
                    path.Add(node.cell);
                }

                path.Reverse();
                return path;
            }

            return null;
        }

        /// <summary>
        /// Start cell of the flood whose records are current, or null after any node change.
        /// </summary>
        private Cell _lastFloodStart;

        /// <summary>
        /// Unit-cost breadth-first search over outgoing edges. Each reached cell records its step
        /// count and predecessor.
        /// </summary>
        private void Flood(Cell from)
        {
            foreach (FloodNode node in _floodNodes.Values)
            {
                node.Reset();
            }

            // Set before the node check, so an unknown start logs once. Until the network changes,
            // later calls with that start skip the flood and find every record reset, so FindPath
            // returns null.
            _lastFloodStart = from;

            if (!_nodes.ContainsKey(from))
            {
                GalsaNia.Core.Utils.Logger.Log("unknown pathpos: " + from, LogLevel.Error);
                return;
            }

            NavNode curNode = _nodes[from];

            FloodNode orgin = GetFloodNode(from);
            orgin.cost = 0;

            // A FIFO list reaches cells in order of step count. The first cost a cell gets is
            // already its least, so each cell is enqueued once.
            List<FloodNode> queue = new List<FloodNode>();
            queue.Add(orgin);

            while (queue.Count > 0)
            {
                orgin = queue[0];
                queue.RemoveAt(0);

                // Skips records whose cell is no longer a node.
                if (!_nodes.ContainsKey(orgin.cell))
                {
                    continue;
                }

                curNode = _nodes[orgin.cell];

                foreach (Cell nextCell in curNode.Connections)
                {
                    int cost = orgin.cost + 1;

                    FloodNode nextNode = GetFloodNode(nextCell);
                    // Only a strictly cheaper cost updates and enqueues a cell, so the start (cost
                    // 0) and cells already reached are not queued again.
                    if (cost < nextNode.cost)
                    {
                        nextNode.cost = cost;
                        nextNode.prev = orgin;
                        queue.Add(nextNode);
                    }
                }
            }
        }

        #endregion
    }
}
