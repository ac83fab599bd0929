/*
 * Runs the interactive move or placement of one game entity on the park grid, from the first
 * pointer input to the server's answer. The constructor subscribes to move-arrow clicks and marks
 * the entity as Shopping. Start records the starting cell and flip state, shows the grid and runs
 * PostStart one frame later. Pointer input through SetDown and OnCurrentCellSet moves the entity
 * in snapped steps, keeps it inside the park bounds and refreshes the terrain preview, the valid
 * and invalid cell highlights and the placement buttons. Commit sends the change through the data
 * providers and waits for the server, whose answer either finishes the placement or cancels it,
 * and a cancel restores the start cell, the flip state and the terrain.
 */
namespace GalsaNia.Quatatia.Input
{
    #region

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using GalsaNia.Core.Game;
    using GalsaNia.Core.Game.Entities;
    using GalsaNia.Core.Game.Input;
    using GalsaNia.Core.Messages;
    using GalsaNia.Core.Service;
    using GalsaNia.Core.Util;
    using GalsaNia.Core.Utils;
    using GalsaNia.Quatatia.GridOverlay;
    using GalsaNia.Quatatia.Input.Messages;
    using GalsaNia.Quatatia.Input.Scripts;
    using GalsaNia.Quatatia.Modules.Cards;
    using GalsaNia.Quatatia.Modules.Employees.Assignment;
    using GalsaNia.Quatatia.Modules.Rewards.Messages;
    using GalsaNia.Quatatia.Modules.Settings;
    using GalsaNia.Quatatia.Park;
    using UnityEngine;
    using Galsania.Quatatia.WebServices.Batches;

    #endregion

    /// <summary>
    /// Implements the server confirm callbacks: ServerConfirmed leads to ServerCommit and
    /// ServerCanceled leads to Rollback, which calls Cancel unless a subclass overrides it.
    /// </summary>
    public class MoveEntityInputMode : InputMode, IServerDataChangeConfirm, IPlacementInputMode
    {
        protected bool _started;

        protected readonly IPlacableModule _placableModule;

        /// <summary>
        /// Cancel moves the entity back to this cell; PostStart overwrites it after any initial
        /// placement under the cursor.
        /// </summary>
        protected Cell _startCell;

        /// <summary>
        /// Compared by XOR with the current flip state in CancelInternal, so one Flip call restores
        /// the original orientation.
        /// </summary>
        private bool _startFlipped;

        protected GameEntity _entity;

        /// <summary>
        /// Set by arrow-click messages; a non-zero value lets OnCurrentCellSet act even when the
        /// pointer cell has not changed.
        /// </summary>
        private Vector2 _arrowDirection = Vector2.zero;

        /// <summary>
        /// Once it is false it stays false, because SetDown ANDs it with the pressed state.
        /// </summary>
        private bool _drag;

        /// <summary>
        /// Stays false until a pointer move has actually moved the entity; while false, a release
        /// is treated as a move to the released cell.
        /// </summary>
        private bool _cellSet;

        /// <summary>
        /// Filled as the out parameter of RenewInvalidCells; it is null until then, and
        /// ShowMessages reads it.
        /// </summary>
        protected IEnumerable<NotPlacableReason> _invalidReasons;

        /// <summary>
        /// Anchor for relative dragging: set on a press inside the hot zone, cleared on release,
        /// and moved to each snapped pointer cell.
        /// </summary>
        private Cell _referenceCell;

        protected ICard _card;

        protected IParkManager _parkManager;

        private bool _discardFirstInvalidMsg;

        protected bool Locked;

        private bool _waitingForServerConfirmation;

        protected IMessageBus _bus;

        private MessageSubscriptionToken _token;

        /// <summary>
        /// Grid step the entity snaps to; it is forced to 2 for entities with a PlantDataProvider.
        /// </summary>
        protected int _placementSteps;

        protected IPathManager _pathManager;

        protected ISettingsManager _settingsManager;

        protected bool _removeTerrain;

        /// <summary>
        /// Terrain id of each 2x2 block under the entity before previewing. Used to undo the
        /// preview on the next move or on cancel, and to find the changed cells on commit.
        /// </summary>
        protected readonly Dictionary<Cell, int> _oldTerrainValues;

        /// <summary>
        /// Extra clamp distance tracked by MoveTo; MoveTo and the release in SetDown reset it to
        /// zero.
        /// </summary>
        private int _currentMoveOffsetX;

        private int _currentMoveOffsetY;

        protected bool _firstPlacementFinished;

        /// <summary>
        /// Gets the services, subscribes to arrow clicks and publishes the Shopping state.
        /// _removeTerrain also becomes true when the AutoDeleteAcre setting is on.
        /// </summary>
        public MoveEntityInputMode(GameEntity entity, bool drag, ICard card = null, bool discardFirstInvalidMsg = false, int placementSteps = 1, bool removeTerrain = false)
        {
            this._placableModule = entity.GetModule<IPlacableModule>();

            this._parkManager = ServiceLocator.Instance.GetService<IInstanceManager>().Own.ParkManager;
            this._bus = ServiceLocator.Instance.GetService<IMessageBus>();

            this._settingsManager = ServiceLocator.Instance.GetService<ISettingsManager>();

            this._token = this._bus.Subscribe<MoveArrowClickedMessage>(this.OnMoveArrowClicked);

            this._entity = entity;
            this._drag = drag;
            this._card = card;
            this._discardFirstInvalidMsg = discardFirstInvalidMsg;
            this._placementSteps = placementSteps;
            this._removeTerrain = removeTerrain || this._settingsManager.Settings.AutoDeleteAcre;
            this._oldTerrainValues = new Dictionary<Cell, int>();
            this._pathManager = ServiceLocator.Instance.GetService<IInstanceManager>().Own.PathManager;

            this._entity.CurrentState = GameEntityState.Shopping;

            // Plants always move in 2-cell steps, whatever step was passed in, which matches the
            // 2x2 blocks that GetTerrainCellSet previews.
            if (this._entity.HasModule<PlantDataProvider>())
            {
                this._placementSteps = 2;
            }

            ServiceLocator.Instance.GetService<IMessageBus>().Publish(new EntityStateChangedMessage(this, this.Entity));
        }

        /// <summary>
        /// Gets the amout of open ServerConfirmations, which have not been received yet
        /// </summary>
        public static int OpenServerConfirmations
        {
            get
            {
                return _openConfirmations;
            }
        }

        public ICard Card
        {
            get
            {
                return this._card;
            }

            set
            {
                this._card = value;
            }
        }

        public bool WaitingForServerConfirmation
        {
            get
            {
                return this._waitingForServerConfirmation;
            }

            // Each assignment changes the shared counter, even when the value stays the same, so
            // every true set by CommitInternal needs exactly one false from ServerConfirmed or
            // ServerCanceled.
            set
            {
                this._waitingForServerConfirmation = value;
                if (value)
                {
                    _openConfirmations++;
                    this._bus.Publish<WaitingForServerConfirmationMessage>(new WaitingForServerConfirmationMessage(this, this.Entity));
                }
                else
                {
                    _openConfirmations--;
                    this._bus.Publish<ServerConfirmationReceivedMessage>(new ServerConfirmationReceivedMessage(this));
                }
            }
        }

        public GameEntity Entity
        {
            get
            {
                return this._entity;
            }
        }

        /// <summary>Sent, if the Placement of the Object at the set place was successful</summary>
        public virtual void ServerConfirmed()
        {
            // Clears the waiting flag before ServerCommit tears down the placement UI.
            this.WaitingForServerConfirmation = false;

            this.ServerCommit();
        }

        /// <summary>
        /// Sent, if the Placement of the Object at the set place FAILED
        /// </summary>
        public virtual void ServerCanceled()
        {
            this.WaitingForServerConfirmation = false;
            // Unless a subclass overrides Rollback, a refused placement goes through Cancel, which
            // moves the entity back to its start cell and flip state.
            this.Rollback();
        }

        protected virtual void Rollback()
        {
            this.Cancel();
        }

        /// <summary>
        /// PostStart needs the entity's spatial state, so it runs from a coroutine after the end of
        /// the current frame, not inside Start.
        /// </summary>
        public override void Start()
        {
            this._started = true;
            this._startCell = this._entity.Spatial.Cell;
            this._startFlipped = this._entity.Spatial.Flipped;

            ServiceLocator.Instance.GetService<ICoroutineStarter>().StartCoroutine(this.DelayedPostStart());
            this.ShowGrid();
            this._bus.Publish<PlacementStartedMessage>(new PlacementStartedMessage(this, this));
        }

        private IEnumerator DelayedPostStart()
        {
            // dirty hack
            yield return new WaitForEndOfFrame();

            this.PostStart();
            yield return null;
        }

        protected virtual void PostStart()
        {
            if (this._entity.Spatial == null) 
            {
                Logger.Log("Spatial is null", LogLevel.Warning);
                return;
            }
            //apply default placement (player's cursor) e.g. onto the object
            if(this._drag)
            {
                // Centres the footprint on the cursor. For example, with 3x2 bounds and the cursor
                // on (10,5), integer halves of 1 and 1 give the anchor (9,4).
                Cell currentCell = this.GetCurrentCell();
                currentCell = Cell.GetCell(currentCell.X - this._entity.Spatial.OccupiedCells.Bounds.Width / 2, currentCell.Y - this._entity.Spatial.OccupiedCells.Bounds.Height / 2);
                this._entity.Spatial.MoveTo(currentCell);
            }

            var input = ServiceLocator.Instance.GetService<IInputManager>();
            // Stores the entity's anchor cell as the input manager's handled touch coordinates.
            input.HandledTouchX = this._entity.Spatial.Cell.X;
            input.HandledTouchY = this._entity.Spatial.Cell.Y;

            this.RenewInvalidCells();
            this.RenewArrows();

            if (!this._drag && !this._discardFirstInvalidMsg)
            {
                // With no drag, the reasons why the start position is invalid are shown at once
                // unless the caller asked to skip them.
                this.ShowMessages(this._entity.Spatial.Cell);
            }

            this.SpawnArrows();
            // Records the start only after the drag placement, so Cancel goes back to where the
            // entity appeared under the cursor.
            this._startCell = this._entity.Spatial.Cell;
        }

        private Cell GetCurrentCell()
        {
            // Intersects the mouse ray with the ground plane y = 0: t = -origin.y / direction.y.
            // The hit's x becomes the cell X and its negated z the cell Y, both floored, so a hit
            // at (3.7, 0, -2.2) gives cell (3,2).
            var ray = Camera.main.ScreenPointToRay(Input.mousePosition);

            var z = -ray.origin.y / ray.direction.y;

            var hit = ray.GetPoint(z);

            var onAcre = Cell.GetCell((int)Mathf.Floor(hit.x), (int)Mathf.Floor(-hit.z));
            return onAcre;
        }

        public virtual void RenewArrows()
        {
            ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowMoveArrowsMessage(this, this.Entity.Spatial.OccupiedCells));
        }

        /// <summary>
        /// Only enclosure objects get host arrows. Hosts go into three lists: able to host with
        /// space, able to host but full, and unable to host yet of a matching type with a red arrow
        /// wanted. Any other host appears in none.
        /// </summary>
        private void SpawnArrows()
        {
            if (!this._entity.HasModule<IEnclosureObjectModule>())
            {
                return;
            }
            var entitiesThatCanHost = EntityManager.GetEntitiesOfRendererLayer("GameObject").SelectMany(each => each.GetModules<IHostsEntities>());
            var cantHostForShowingArrows = new List<GameEntity>();
            var cantHost = new List<GameEntity>();
            var canHost = new List<GameEntity>();
            foreach (var host in entitiesThatCanHost)
            {
                bool canHostEntity = host.CanHost(this._entity);

                if (canHostEntity)
                {
                    if (host.HasActualSpaceFor(this._entity))
                    {
                        canHost.Add(host.Owner);
                    }
                    else
                    {
                        cantHost.Add(host.Owner);
                    }
                }
                else
                {
                    bool canHostType = host.CanHostType(this._entity);
                    bool showRedArrow = host.ShowRedArrowFor(this._entity);
                    if(showRedArrow && canHostType){
                        cantHostForShowingArrows.Add(host.Owner);
                    }
                }
            }
            ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowEntityHighlightArrowsMessage(this, canHost, cantHost, cantHostForShowingArrows, false));
        }

        private void OnMoveArrowClicked(MoveArrowClickedMessage message)
        {
            this._arrowDirection = message.Direction;
        }

        /// <summary>
        /// Publishes empty sets so that both the host highlight arrows and the move arrows
        /// disappear.
        /// </summary>
        protected void ClearArrows()
        {
            var bus = ServiceLocator.Instance.GetService<IMessageBus>();
            bus.Publish(new ShowEntityHighlightArrowsMessage(this));
            bus.Publish(new ShowMoveArrowsMessage(this, Enumerable.Empty<Cell>()));
        }

        /// <summary>
        /// Registers the moved entity with every enclosure container on non-ground entities at its
        /// anchor cell; an entity that is itself a container is not registered anywhere.
        /// </summary>
        protected void SetEnclosures()
        {
            if (this._entity.HasModule<EnclosureContainerModule>())
            {
                return;
            }
            var containers = EntityManager.GetNonGroundEntitiesAt(this._entity.Spatial.Cell).SelectMany(each => each.GetModules<EnclosureContainerModule>());
            foreach (var container in containers)
            {
                container.RegisterContainedEntity(this._entity);
            }
        }

        /// <summary>
        /// Walks nested containers recursively, so contained units of contained units are included.
        /// Distinct drops entities reached by more than one path.
        /// </summary>
        private IEnumerable<GameEntity> GetEntitiesAndContainedEntities(IEnumerable<GameEntity> gameEntities)
        {
            var containers = gameEntities.SelectMany(each => each.GetModules<EnclosureContainerModule>());
            return gameEntities.Concat(containers.SelectMany(each => this.GetEntitiesAndContainedEntities(each.ContainedUnits))).Distinct();
        }

        /// <summary>
        /// Restores position before flip, then clears the highlights, arrows and grid, sets the
        /// state back to Default and resets every previewed terrain block to its recorded id.
        /// </summary>
        protected override void CancelInternal()
        {
            this._token.Dispose();
            this._started = false;
            
            if (this._entity.Spatial.Cell != this._startCell)
            {
                this._entity.Spatial.MoveTo(this._startCell);
            }
            if (this._entity.Spatial.Flipped ^ this._startFlipped)
            {
                this._entity.Spatial.Flip();
            }

            this.ClearInValidCells();
            this.ClearArrows();
            this.HideGrid();
            ServiceLocator.Instance.GetService<IMessageBus>().Publish(new HideContextMenuMessage(this, this._entity));
            this._entity.CurrentState = GameEntityState.Default;

            ServiceLocator.Instance.GetService<IMessageBus>().Publish(new EntityStateChangedMessage(this, this.Entity));
            foreach (Cell oldTerrainKey in this._oldTerrainValues.Keys)
            {
                this._pathManager.ResetTerrainPreview(new[] { oldTerrainKey }, this._oldTerrainValues[oldTerrainKey]);
            }

            // Runs after the entity is back at its start cell, so assigned employees are moved to
            // the preview cell of the original spot.
            this.UpdatePossibleWorkers();
        }

        protected override void CleanUp()
        {
        }

        protected override void CommitInternal()
        {
            this._token.Dispose();
            // Marks the mode as waiting first, so the shared counter and the waiting message are
            // in place before any update is sent; while waiting, OnCurrentCellSet ignores input.
            this.WaitingForServerConfirmation = true;

            // Registers enclosures before collecting providers, so the commit covers the entity
            // together with everything it contains.
            this.SetEnclosures();
            var dataProviders = this.GetEntitiesAndContainedEntities(new[] { this._entity }).Select(each => each.GetModule<IGameEntityDataProvider>());
            List<ExecutionBatch> pausedBatches = new List<ExecutionBatch>();
            // Each distinct standard execution batch is paused once, before the first CommitUpdate
            // that uses it, and all of them resume after the loop, so the updates for the entity
            // and its contents go in together.
            foreach (ParkObjectDataProvider dataProvider in dataProviders)
            {
                if (dataProvider.StandardExecutionBatch != null && !pausedBatches.Contains(dataProvider.StandardExecutionBatch))
                {
                    dataProvider.StandardExecutionBatch.Pause();
                    pausedBatches.Add(dataProvider.StandardExecutionBatch);
                }

                dataProvider.CommitUpdate(this);
            }
            foreach (ExecutionBatch pausedBatch in pausedBatches)
            {
                pausedBatch.Resume();
            }
            this._started = false;
            this.ClearInValidCells();
            this.ClearArrows();

            // Only blocks whose current terrain id differs from the recorded one are committed;
            // blocks the preview left unchanged are skipped.
            List<Cell> changedTerrain = new List<Cell>();
            foreach (var cell in this._oldTerrainValues.Keys)
            {
                var id = this._pathManager.GetTerrainId(cell);
                if (id != this._oldTerrainValues[cell])
                {
                    changedTerrain.Add(cell);
                }
            }

            if (changedTerrain.Count > 0)
            {
                this._pathManager.CommitTerrainChanges(
                    changedTerrain, 
                    null,
                    true); // autoacre multi action
            }

            this.HideGrid();
        }

        /// <summary>
        /// Final teardown after the server confirms: the entity returns to the Default state, and
        /// listeners receive the state change and the final anchor cell through PlacementFinished.
        /// </summary>
        protected virtual void ServerCommit()
        {
            this._token.Dispose();
            this._started = false;
            this.ClearInValidCells();
            this.ClearArrows();
            this.HideGrid();

            this._entity.CurrentState = GameEntityState.Default;
            try
            {
                ServiceLocator.Instance.GetService<IMessageBus>().Publish(new EntityStateChangedMessage(this, this.Entity));
                ServiceLocator.Instance.GetService<IMessageBus>().Publish(new PlacementFinishedMessage(this, this._entity.Spatial.Cell));
                ServiceLocator.Instance.GetService<IMessageBus>().Publish(new HideContextMenuMessage(this, this._entity));
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Maps each occupied cell to the top-left cell of its 2x2 block, keeping each block once.
        /// For example, (5,-3) gives PositiveModulo values 1 and 1 and so becomes (4,-4).
        /// </summary>
        protected IEnumerable<Cell> GetTerrainCellSet()
        {
            var set = new List<Cell>();
            foreach (var cell in this.Entity.Spatial.OccupiedCells)
            {
                var x = cell.X - MathUtil.PositiveModulo(cell.X, 2);
                var y = cell.Y - MathUtil.PositiveModulo(cell.Y, 2);
                var newCell = Cell.GetCell(x, y);
                if (!set.Contains(newCell))
                {
                    set.Add(newCell);
                }
            }
            return set;
        }

        protected void ClearInValidCells()
        {
            ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowInvalidCellsMessage(this, Enumerable.Empty< Cell>()));
            ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowValidCellsMessage(this, Enumerable.Empty<Cell>()));
        }

        /// <summary>
        /// Input is ignored before Start, while waiting for the server, and when the cell is
        /// unchanged and no arrow was clicked.
        /// </summary>
        protected override void OnCurrentCellSet(Cell cell, bool changed)
        {
            base.OnCurrentCellSet(cell, changed);

            if (!this._started || this.WaitingForServerConfirmation || (!changed && this._arrowDirection == Vector2.zero))
            {
                return;
            }

            // With steps above 1, a pointer still inside the footprint causes no move.
            if (this._placementSteps > 1 && this.Entity.Spatial.OccupiedCells.Contains(cell))
            {
                return;
            }

            // Snaps down to the step grid. With steps of 2, the pointer cell (7,-3) becomes
            // (6,-4).
            var x = cell.X - MathUtil.PositiveModulo(cell.X, this._placementSteps);
            var y = cell.Y - MathUtil.PositiveModulo(cell.Y, this._placementSteps);

            // With an anchor, the entity moves by the pointer's delta. For example, entity at
            // (10,10), anchor (4,4) and snapped pointer (6,4) give the target (12,10). Without an
            // anchor, the entity's anchor jumps to the snapped cell.
            var targetCell = this._referenceCell != null
                                 ? this.Entity.Spatial.Cell.Translated(x - this._referenceCell.X, y - this._referenceCell.Y)
                                 : Cell.GetCell(x, y);

            // The anchor follows every snapped pointer cell, so the next delta is measured from
            // here.
            this._referenceCell = Cell.GetCell(x, y);

            if (targetCell == this.Entity.Spatial.Cell)
            {
                return;
            }

            this.MoveTo(targetCell);

            this.RenewInvalidCells();
            this.RenewArrows();
            this._cellSet = true;

        }

        /// <summary>
        /// Moves each assigned employee's owner entity to the assignment's preview cell. Nothing
        /// happens without the module, and employees with no entity or owner are skipped.
        /// </summary>
        private void UpdatePossibleWorkers()
        {
            var assignment = this._entity.GetModule<WorkingPlaceAssignmentModule>();
            if (assignment != null)
            {
                foreach (var employee in assignment.AssignedEmployees)
                {
                    if (employee.Entity != null && employee.Entity.Owner != null)
                    {
                        employee.Entity.Owner.Spatial.MoveTo(assignment.GetPreviewCell());
                    }
                }
            }
        }

        /// <summary>
        /// Clamps the target so the footprint's bounds stay inside the park rectangle. Then it
        /// moves the entity, renews the terrain preview and moves the assigned employees.
        /// </summary>
        protected virtual void MoveTo(Cell moveTarget)
        {
            this._currentMoveOffsetX = 0;
            this._currentMoveOffsetY = 0;
            int xMin = this._parkManager.ParkData.cell_x;
            int yMin = this._parkManager.ParkData.cell_y;
            int xMax = this._parkManager.ParkData.cell_width + xMin;
            int yMax = this._parkManager.ParkData.cell_height + yMin;

            // Adds each coordinate's remainder by the step count: with 2 steps an X of 7 becomes
            // 8, and with 1 step nothing changes.
            int dx = moveTarget.X % this._placementSteps;
            int dy = moveTarget.Y % this._placementSteps;
            moveTarget = moveTarget.Translated(dx, dy);

            var actualCell = Cell.GetCell(this.Entity.Spatial.OccupiedCells.Bounds.X, this.Entity.Spatial.OccupiedCells.Bounds.Y);
            // Offset of the bounds' top-left cell from the entity's anchor, in local coordinates;
            // the clamps below take it into account.
            var offsetCell = this.Entity.Spatial.ToLocal(actualCell);

            var tmpX = moveTarget.X + offsetCell.X;
            var tmpY = moveTarget.Y + offsetCell.Y;

            // Upper clamp. For example, a park from 0 with width 20, a footprint width of 3,
            // offset 0 and target X 19 fails 22 < 20, so X becomes 17.
            var x = moveTarget.X + this.Entity.Spatial.OccupiedCells.Bounds.Width + offsetCell.X < xMax ? moveTarget.X : xMax - this.Entity.Spatial.OccupiedCells.Bounds.Width - offsetCell.X;

            var y = moveTarget.Y + this.Entity.Spatial.OccupiedCells.Bounds.Height + offsetCell.Y < yMax ? moveTarget.Y : yMax - this.Entity.Spatial.OccupiedCells.Bounds.Height - offsetCell.Y;

            // The lower clamp runs after the upper one, so the park's minimum edge wins if the
            // footprint is wider than the park.
            x = x + offsetCell.X >= xMin ? x : xMin - offsetCell.X;

            y = y + offsetCell.Y >= yMin ? y : yMin - offsetCell.Y;

            //for fixing problems with the scroll borders above
            if (x != tmpX)
            {
                this._currentMoveOffsetX += Math.Abs(tmpX - x);
            }
            else if(this._currentMoveOffsetX > 0)
            {
                int offset = System.Math.Abs(x - this._entity.Spatial.Cell.X);
                if (offset <= this._currentMoveOffsetX)
                {
                    this._currentMoveOffsetX -= offset;
                    offset = 0;
                }
                else
                {
                    offset -= this._currentMoveOffsetX;
                    this._currentMoveOffsetX = 0;
                }

                if (x < this._entity.Spatial.Cell.X)
                {
                    x = this._entity.Spatial.Cell.X - offset;
                }
                else
                {
                    x = this._entity.Spatial.Cell.X + offset;
                }
            }

            //for fixing problems with the scroll borders above
            if (y != tmpY)
            {
                this._currentMoveOffsetY += Math.Abs(tmpY - y);
            }
            else if (this._currentMoveOffsetY > 0)
            {
                int offset = System.Math.Abs(y - this._entity.Spatial.Cell.Y);
                if (offset <= this._currentMoveOffsetY)
                {
                    this._currentMoveOffsetY -= offset;
                    offset = 0;
                }
                else
                {
                    offset -= this._currentMoveOffsetY;
                    this._currentMoveOffsetY = 0;
                }

                if (y < this._entity.Spatial.Cell.Y)
                {
                    y = this._entity.Spatial.Cell.Y - offset;
                }
                else
                {
                    y = this._entity.Spatial.Cell.Y + offset;
                }
            }

            moveTarget = Cell.GetCell(x, y);

            this._entity.Spatial.MoveTo(moveTarget);

            this.UpdateTerrainPreview();

            this.UpdatePossibleWorkers();
        }

        /// <summary>
        /// Restores the previous preview before recording the blocks now under the entity.
        /// </summary>
        protected virtual void UpdateTerrainPreview()
        {
            if (this._oldTerrainValues.Count > 0)
            {
                foreach (var oldTerrainKey in this._oldTerrainValues.Keys)
                {
                    this._pathManager.ResetTerrainPreview(new [] { oldTerrainKey }, this._oldTerrainValues[oldTerrainKey]);
                }
            }

            this._oldTerrainValues.Clear();
            IEnumerable<Cell> newCellSet = this.GetTerrainCellSet();
            foreach (var cell in newCellSet)
            {
                var terrainId = this._pathManager.GetTerrainId(cell);
                // Only blocks with these three terrain ids are recorded; any other terrain is
                // never previewed, reset or committed by this mode.
                switch (terrainId)
                {
                    case 0:
                    case PathManager.TERRAIN_TYPE_NONE:
                    case PathManager.TERRAIN_TYPE_CROPLAND:
                        this._oldTerrainValues.Add(cell, terrainId);
                        break;
                }
            }

            // Non-plants with terrain removal preview id 0. Plants preview cropland unless
            // NoAutoAcre is set. Otherwise the recorded blocks get no preview.
            if (this._removeTerrain && !this.Entity.HasModule<PlantDataProvider>())
            {
                this._pathManager.SetTerrainPreview(this._oldTerrainValues.Keys, 0);
            }
            else if (this.Entity.HasModule<PlantDataProvider>())
            {
                if (!this._settingsManager.Settings.NoAutoAcre)
                {
                    this._pathManager.SetTerrainPreview(this._oldTerrainValues.Keys, PathManager.TERRAIN_TYPE_CROPLAND);
                }
            }
            else if (this.Entity.HasModule<EnclosureDataProvider>() && this._settingsManager.Settings.AutoDeleteAcre)
            {
                this._pathManager.SetTerrainPreview(this._oldTerrainValues.Keys, PathManager.TERRAIN_TYPE_NONE);
            }
        }

        protected virtual void RenewInvalidCells()
        {
            //calculates the invalid cells out of the placable Module
            IEnumerable<Cell> invalidCells = this._placableModule.GetInvalidCells(out this._invalidReasons);
            bool invalid = invalidCells.Any();
            
            var bus = ServiceLocator.Instance.GetService<IMessageBus>();
            if (invalid)
            {
                bus.Publish(new ShowInvalidCellsMessage(this, invalidCells));
                // Valid cells are the occupied cells minus the invalid ones; each branch also
                // publishes an empty set to clear the other highlight.
                bus.Publish(new ShowValidCellsMessage(this, this._placableModule.GetOccupiedCells().Except(invalidCells)));
            }
            else
            {
                bus.Publish(new ShowValidCellsMessage(this, this._placableModule.GetOccupiedCells()));
                bus.Publish(new ShowInvalidCellsMessage(this, Enumerable.Empty<Cell>()));
            }

            // Show either confirm or cancel, hide also cannot be flipped in case of error
            this.ShowPlacementButtons(invalid);
        }

        /// <summary>
        /// Confirm is offered only when no cell is invalid; Cancel and Flip are always offered.
        /// </summary>
        protected virtual void ShowPlacementButtons(bool invalid)
        {
            var bus = ServiceLocator.Instance.GetService<IMessageBus>();
            if (invalid)
            {
                bus.Publish(new SetPlacementButtonActiveMessage(this, PlacementButtonTypes.Cancel | PlacementButtonTypes.Flip, null));
            }
            else
            {
                bus.Publish(new SetPlacementButtonActiveMessage(this, PlacementButtonTypes.Confirm | PlacementButtonTypes.Cancel | PlacementButtonTypes.Flip, null));
            }
        }

        /// <summary>
        /// A null filter shows every current reason; otherwise only reasons in the array are shown.
        /// </summary>
        public void ShowPlacementReasons(NotPlacableReason[] filter = null)
        {
            this.ShowMessages(this._entity.Spatial.Cell, filter);
        }

        #region Private properties

        protected IEntityManager EntityManager
        {
            get
            {
                return ServiceLocator.Instance.GetService<IInstanceManager>().Current.EntityManager;
            }
        }

        #endregion 

        public override bool IsHotZone(Cell cell)
        {
            // While dragging, every cell counts; otherwise a cell counts if its squared distance
            // to any occupied cell is at most 8.01.
            return this._drag || this._entity.Spatial.OccupiedCells.Any(each => each.DistanceSqr(cell) <= 8.01d);
        }

        public override bool ShouldScrollAtBorder
        {
            get { return true; }
        }

        public override void SetDown(bool down, Cell cell)
        {
            base.SetDown(down, cell);
            // A release ends drag mode for good, because the value can only go from true to false.
            this._drag &= down;
            if (!down)
            {
                // Each release clears the anchor and the offsets, so the next press starts a new
                // relative drag.
                this._referenceCell = null;
                this._currentMoveOffsetX = 0;
                this._currentMoveOffsetY = 0;
            }

            // A press inside the hot zone sets the anchor for relative movement; a press outside
            // leaves it null, so the entity jumps to the snapped cell.
            if (down && this.IsHotZone(cell))
            {
                this._referenceCell = cell;
            }
            else if (!down && !this._cellSet)
            {
                // A release before any move counts as a move to the released cell, so a plain tap
                // places the entity there.
                this.OnCurrentCellSet(cell, true);
            }

            // Reasons and worker previews are shown only on release, and only once
            // RenewInvalidCells has filled the reasons.
            if (down || this._invalidReasons == null)
            {
                return;
            }

            this.ShowMessages(cell);
            UpdatePossibleWorkers();
        }

        private void ShowMessages(Cell cell, NotPlacableReason[] filter = null)
        {
            // Builds one white scrolling message for each current reason that passes the filter,
            // anchored at the given cell.
            var messages = this._invalidReasons
                .Where(delegate(NotPlacableReason item)
                           {
                               return filter == null || Array.IndexOf(filter, item) > -1;
                           })
                .Select(each => new ShowScrollingMessageMessage(this, each.Display, Color.white, cell, default(Vector2), 1.8f, 3f));
            foreach (var message in messages)
            {
                ServiceLocator.Instance.GetService<IMessageBus>().Publish(message);
            }
        }

        public virtual IEnumerable<Cell> OccupiedCells
        {
            get 
            {
                // If the entity, its spatial data or its cell set is missing, the getter cancels
                // the whole mode and returns an empty list.
                if (this._entity != null && this._entity.Spatial != null
                    && this._entity.Spatial.OccupiedCells != null) {
                    return this._entity.Spatial.OccupiedCells;
                } 
                else 
                {
                    this.Cancel();
                    return new List<Cell>();
                }

            }
        }

        public void Flip()
        {
            this._entity.Spatial.Flip();
            // Moving to the current cell runs the snap and clamp again for the flipped footprint
            // before the highlights, arrows and reasons are refreshed.
            this.MoveTo(this._entity.Spatial.Cell);
            this.RenewInvalidCells();
            this.RenewArrows();
            this.ShowPlacementReasons();
        }


        protected void ShowGrid()
        {
            ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowGridMessage(this));
        }

        protected void HideGrid()
        {
            ServiceLocator.Instance.GetService<IMessageBus>().Publish(new HideGridMessage(this));
        }

        #region Static Fields
        /// <summary>
        /// Shared by all instances; only the WaitingForServerConfirmation setter changes it.
        /// </summary>
        private static int _openConfirmations;
        #endregion 
    }
}
