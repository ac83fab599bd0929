/*
 * Interactive mode for aiming a square bulldozer area on the park grid and sending its use to the
 * server. The square's edge is the square root of the card's Dimension, and it starts centred on
 * the ground cell at the middle of the screen. Every cell change rebuilds the square and publishes
 * messages that mark cells cleared by decorations as valid and the rest as highlighted, and it
 * toggles the confirm button. Commit queues a useBulldozer batch action and records the
 * decorations to remove. The server's answer then either removes them (ServerConfirmed) or cancels
 * and, while cards remain, starts a fresh mode (ServerCanceled).
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;

using GalsaNia.Core.Service;
using GalsaNia.Quatatia.GridOverlay;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Input.Messages;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Trade;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Services;

using Galsania.Quatatia.WebServices.Batches;

namespace Galsania.Quatatia.Modules.Bulldozer
{
    public class BulldozerInputMode : InputMode, IStartPositionInputMode, IServerDataChangeConfirm, IPlacementInputMode
    {
        private int _edgeLength;
        private Cell _startCell;
        private bool _started;
        private Cell _currentCell;
        private ICard _bulldozerCard;
        private IMessageBus _bus;
        private List<Cell> highlightedCells = new List<Cell>();
        private IEntityManager _entityManager;
        private List<GameEntity> DecorationsToRemove;
        private bool _drag;
        private bool _waitingForServerConfirmation;
        private int _placementSteps = 1;

        public BulldozerInputMode(ICard card, bool drag)
        {
            _bulldozerCard = card;
            _drag = drag;
            var bulldozerCardInfo = card.GetCardInfo<BulldozerCardInfo>();
            if (bulldozerCardInfo != null)
            {
                // Dimension is the area of the square, e.g. 9 gives an edge of 3. Without
                // BulldozerCardInfo the edge stays 0 and OccupiedCells is empty.
                _edgeLength = (int) Math.Sqrt(bulldozerCardInfo.Dimension);
            }

            _bus = ServiceLocator.Instance.GetService<IMessageBus>();
            _entityManager = ServiceLocator.Instance.GetService<IInstanceManager>().Current.EntityManager;
            _currentCell = GetCurrentCell();
            RenewInvalidCells();
        }


        /// <summary>
        /// Each assignment publishes a waiting or received message, so setting it twice publishes
        /// twice.
        /// </summary>
        public bool WaitingForServerConfirmation
        {
            set
            {
                _waitingForServerConfirmation = value;
                if (value)
                {
                    _bus.Publish(new WaitingForServerConfirmationMessage(this, null));
                }
                else
                {
                    _bus.Publish(new ServerConfirmationReceivedMessage(this));
                }
            }
            get { return _waitingForServerConfirmation; }
        }

        public Sprite GetIcon()
        {
            return IconUtils.GetIcon("icon_category_bulldozer");
        }

        private Cell GetCurrentCell()
        {
            // Casts a ray through the screen centre and intersects it with the y = 0 ground plane.
            // The cell's Y comes from the negated z, so world z and grid Y run in opposite
            // directions.
            var ray = Camera.main.ScreenPointToRay(new Vector3(Screen.width / 2, Screen.height / 2, 0));
            var distance = -ray.origin.y/ray.direction.y;
            var position = ray.GetPoint(distance);
            var newCell = Cell.GetCell((int) Mathf.Floor(position.x), (int) Mathf.Floor(-position.z));
            return newCell;
        }

        protected void ClearInValidCells()
        {
			_bus.Publish(new ShowValidCellsMessage(this, Enumerable.Empty<Cell>()));
			_bus.Publish(new ShowHighlightedCellsMessage(this, Enumerable.Empty<Cell>()));
		}

        /// <summary>
        /// Only a decoration whose anchor cell (Spatial.Cell) lies in the square counts, so a
        /// multi-cell decoration is counted once. All of its cells become valid, even those outside
        /// the square. Cells of the square not covered this way are highlighted. With no valid
        /// cells only Cancel is offered.
        /// </summary>
        protected virtual void RenewInvalidCells()
        {
            highlightedCells = new List<Cell>();
            var validCells = new List<Cell>();
            var amountBulldozable = 0;

            foreach (var cell in OccupiedCells)
            {
                // Only the first decoration at the cell is checked here, whereas CommitInternal
                // collects every decoration at each cell.
                var entity = _entityManager.GetNonGroundEntitiesAtOfTypes(cell, GameEntityTypeZoo.DECORATIONS).FirstOrDefault();

                if (entity != null && entity.Spatial != null && entity.Spatial.Cell == cell)
                {
                    amountBulldozable++;

                    foreach (var cellToBulldoze in entity.Spatial.OccupiedCells)
                    {
                        validCells.Add(cellToBulldoze);
                    }
                }
            }

            foreach (var cell in OccupiedCells)
            {
                if (!validCells.Contains(cell))
                {
                    highlightedCells.Add(cell);
                }
            }

            _bus.Publish(new ShowHighlightedCellsMessage(this, highlightedCells));
            _bus.Publish(new ShowValidCellsMessage(this, validCells));
            ShowPlacementButtons(validCells.Count() == 0, Loca.Get("placement_bulldozer_info", "amount", amountBulldozable.ToString()));
        }

        public void RenewArrows()
        {
            var bus = ServiceLocator.Instance.GetService<IMessageBus>();
            bus.Publish(new ShowMoveArrowsMessage(this, OccupiedCells));
        }

        protected void ClearArrows()
        {
            var bus = ServiceLocator.Instance.GetService<IMessageBus>();
            bus.Publish(new ShowMoveArrowsMessage(this, Enumerable.Empty<Cell>()));
        }

        protected virtual void ShowPlacementButtons(bool invalid, string info = null)
        {
            var bus = ServiceLocator.Instance.GetService<IMessageBus>();
            // Confirm is shown only when the selection is valid; Cancel is always shown.
            var showType = invalid ? PlacementButtonTypes.Cancel : PlacementButtonTypes.Confirm | PlacementButtonTypes.Cancel;
            bus.Publish(new SetPlacementButtonActiveMessage(this, showType, info));
        }

        protected void ShowGrid()
        {
            _bus.Publish(new ShowGridMessage(this));
        }

        protected void HideGrid()
        {
            _bus.Publish(new HideGridMessage(this));
        }

        protected override void CancelInternal()
        {
            CleanUp();
        }

        protected override void CleanUp()
        {
            HideGrid();
            ClearInValidCells();
            ClearArrows();
        }

        /// <summary>
        /// Returns early while a previous commit awaits the server, so one selection is sent once.
        /// Example: edge 3 gives offset 1, so CellX/CellY is the square's low corner, while the x/y
        /// in Data is the centre cell.
        /// </summary>
        protected override void CommitInternal()
        {
            if (WaitingForServerConfirmation)
                return;

            WaitingForServerConfirmation = true;
            var batchManager = ServiceLocator.Instance.GetService<ExecutionBatchManager>();
            var entry = new ExecutionBatchEntry();
            entry.Action = "useBulldozer";
            var offset = (int)Math.Floor(_edgeLength/2f);
            entry.CellX = _currentCell.X - offset;
            entry.CellY = _currentCell.Y - offset;
            entry.ServerConfirmation = this;
            entry.Data = new Dictionary<string, object>
            {
                { "action", "useBulldozer" },
                { "card_id", this._bulldozerCard.Id },
                { "force", true },
                { "x", this._currentCell.X },
                { "y", this._currentCell.Y }
            };

            batchManager.ImmediateBatch.AddBatchAction(entry);

            // Decorations are removed only after ServerConfirmed, so here they are just collected;
            // Contains keeps duplicates out when several cells hold the same entity.
            DecorationsToRemove = new List<GameEntity>();
            foreach (var cell in OccupiedCells)
            {
                var entities = _entityManager.GetNonGroundEntitiesAtOfTypes(cell, GameEntityTypeZoo.DECORATIONS);

                foreach (var entity in entities)
                {
                    if (entity.Spatial.Cell == cell && !DecorationsToRemove.Contains(entity))
                    {
                        DecorationsToRemove.Add(entity);
                    }
                }
            }
            CleanUp();
        }

        public override bool ShouldScrollAtBorder
        {
            get { return true; }
        }

        public override void Start()
        {
            _started = true;
            ShowGrid();
            RenewArrows();
        }

        public override void SetDown(bool down, Cell cell)
        {
            base.SetDown(down, cell);
            // Once the button is released, _drag is false and stays false for this mode.
            _drag &= down; // Unflip drag to allow multiple clicks when pressing button again
            if (!down)
            {
                OnCurrentCellSet(cell, true);
            }
        }

        protected override void OnCurrentCellSet(Cell cell, bool changed)
        {
            base.OnCurrentCellSet(cell, changed);
            if (!_started)
            {
                return;
            }
            // With _placementSteps at 1 both remainders are 0, so the cell is used unchanged.
            int overlapLeft = cell.X % _placementSteps;
            int overlapBottom = cell.Y % _placementSteps;
            cell = cell.Translated(overlapLeft, overlapBottom);
            _currentCell = cell;

            RenewInvalidCells();
            RenewArrows();
        }

        /// <summary>
        /// Builds a new list on every read, so callers iterating it repeatedly recompute it.
        /// Example: edge 3 spans X-1..X+1 and Y-1..Y+1; edge 4 spans X-2..X+1, so even edges extend
        /// one cell further toward lower coordinates.
        /// </summary>
        public IEnumerable<Cell> OccupiedCells
        {
            get
            {
                var cells = new List<Cell>();
                if (_currentCell != null)
                {
                    var id = (int) Math.Floor(_edgeLength/2f);
                    var id2 = (int) Math.Ceiling(_edgeLength/2f);
                    for (var x = _currentCell.X - id; x < _currentCell.X + id2; x++)
                    {
                        for (var y = _currentCell.Y - id; y < _currentCell.Y + id2; y++)
                        {
                            cells.Add(Cell.GetCell(x, y));
                        }
                    }
                }

                return cells;
            }
        }

        public void Flip()
        {
        }

        public void ServerConfirmed()
        {
            WaitingForServerConfirmation = false;
            _entityManager.RemoveEntities(DecorationsToRemove);
            ClearArrows();
        }

        /// <summary>
        /// The replacement mode starts with drag off and is created only while the card still has a
        /// count above 0.
        /// </summary>
        public void ServerCanceled()
        {
            WaitingForServerConfirmation = false;
            Cancel();
            ClearArrows();
            if (_bulldozerCard.Count > 0)
            {
                var inputManager = ServiceLocator.Instance.GetService<IInputManager>();
                inputManager.StartInputMode(new BulldozerInputMode(_bulldozerCard, false));
            }
        }

        /// <summary>
        /// Sets both the start cell and the current cell, so the square is placed there before
        /// Start.
        /// </summary>
        public Cell StartPosition
        {
            set
            {
                _startCell = value;
                _currentCell = value;
            }
        }
    }
}
