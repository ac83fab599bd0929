/*
 * Drives placing a 4x4 enclosure extension from a card. Each cursor or arrow move snaps a 4x4
 * block inside the park bounds, then either grows an adjacent matching enclosure's cell set in
 * preview state or shows a standalone preview entity. Attachment and preview state live in static
 * fields, so every instance shares them; the constructor and DeInitialize reset most of them.
 * Start must run before cell changes take effect, and CommitInternal hands the extension to the
 * enclosure, whose answer arrives through ServerConfirmed or ServerCanceled. Cropland under the
 * extended enclosure can be previewed as terrain 0 and is then committed or rolled back with the
 * placement.
 */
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
using GalsaNia.Quatatia.GridOverlay;
using GalsaNia.Quatatia.Input.Messages;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Rewards.Messages;
using GalsaNia.Quatatia.Modules.Settings;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Factories;
using UnityEngine;

namespace Assets.Scripts.ViewModels
{
    /// <summary>
    /// Implements IServerDataChangeConfirm so that the enclosure's data provider, which receives
    /// this instance in CommitInternal, can report back through ServerConfirmed or ServerCanceled.
    /// </summary>
    public class EnclosureExtensionPlacementInputMode : InputMode, IInputMode, IStartPositionInputMode, IServerDataChangeConfirm, IPlacementInputMode
    {
        /// <summary>
        /// Standalone preview shown when no enclosure can be extended. It is static, so it is
        /// shared with any other instance, and only RemovePreview or DeInitialize clear it.
        /// </summary>
        private static GameEntity _previewEntity;
        private ICard _card;
        /// <summary>
        /// Enclosure currently grown in preview; when it is non-null, a commit extends it. Detach
        /// clears it after restoring its cells.
        /// </summary>
        private static GameEntity _entityAttachedTo;
        /// <summary>
        /// Entity-local cells that AttachTo adds to the attached enclosure. The static constructor
        /// creates the list once; afterwards it is only cleared and refilled, never replaced.
        /// </summary>
        private static readonly List<Cell> _cellsAttached;
        /// <summary>
        /// Attached enclosure's local cells before extension, which Detach restores.
        /// </summary>
        private static CellSet _originalCellSet;
        /// <summary>
        /// Survives Detach so GetAttachingEntity can keep choosing the same enclosure while it
        /// stays adjacent.
        /// </summary>
        private static GameEntity _lastEntityAttachedTo;
        private static int _prototypeId;
        private static bool _started;
        /// <summary>
        /// Becomes true on the first cell set; until then IsHotZone treats every cell as hot.
        /// </summary>
        private static bool _cellSet;
        /// <summary>
        /// Second underscore-separated part of the card name, used to build the standalone preview.
        /// </summary>
        private string _type;
        private IFactoryManager _factoryManager;
        /// <summary>
        /// Compared for exact equality with an enclosure's EnclosureTypes when choosing a new
        /// enclosure to attach to.
        /// </summary>
        private uint _typeFlags;
        private IParkManager _parkManager;
        protected IPathManager _pathManager;
        private ISettingsManager _settingsManager;
        /// <summary>
        /// Set by a move-arrow click and reset to zero by the next OnCurrentCellSet that uses it.
        /// </summary>
        private Vector2 _arrowDirection = Vector2.zero;
        /// <summary>
        /// Cropland cells currently previewed, mapped to the terrain id they had before the
        /// preview.
        /// </summary>
        protected readonly Dictionary<Cell, int> _oldTerrainValues;
        private bool _waitingForServerConfirmation;
        private IMessageBus _bus;
        private Cell _currentCell;
        /// <summary>
        /// 4x4 rectangle at the snapped cell. After it is first created it is reused through Reset,
        /// and it frames the arrows when no standalone preview is shown.
        /// </summary>
        private Rectangle2D _expansionBounds;
        /// <summary>
        /// Arrow-click subscription, disposed in both CommitInternal and CancelInternal.
        /// </summary>
        private MessageSubscriptionToken _token;

        public EnclosureExtensionPlacementInputMode(ICard card, bool drag)
        {
            _card = card;

            _factoryManager = ServiceLocator.Instance.GetService<IFactoryManager>();
            _parkManager = ServiceLocator.Instance.GetService<IInstanceManager>().Own.ParkManager;
            // The template id is what CommitInternal sends; its type_flags decide which enclosures
            // qualify as new attachment targets.
            _prototypeId = _factoryManager.GetFactory<EnclosureFactory>().GetAttachmentTemplate(card).id;
            _typeFlags = _factoryManager.GetFactory<EnclosureFactory>().GetAttachmentTemplate(card).type_flags;
            _bus = ServiceLocator.Instance.GetService<IMessageBus>();
            _token = _bus.Subscribe<MoveArrowClickedMessage>(OnMoveArrowClicked);
            // The card name needs at least one underscore, or the index throws; for a name like
            // a_b_c this yields b.
            _type = card.name.Split('_')[1];
            _entityAttachedTo = null;
            _originalCellSet = null;
            _lastEntityAttachedTo = null;
            _oldTerrainValues = new Dictionary<Cell, int>();
            _pathManager = ServiceLocator.Instance.GetService<IInstanceManager>().Own.PathManager;
            _settingsManager = ServiceLocator.Instance.GetService<ISettingsManager>();
        }

        static EnclosureExtensionPlacementInputMode()
        {
            _cellsAttached = new List<Cell>();
        }

        public ICard Card
        {
            get
            {
                return _card;
            }
            set
            {
                _card = value;
            }
        }

        /// <summary>
        /// Every set publishes a message, even when the value is unchanged. True announces the
        /// pending preview entity; false announces that the answer arrived.
        /// </summary>
        public bool WaitingForServerConfirmation
        {
            get
            {
                return _waitingForServerConfirmation;
            }
            set
            {
                _waitingForServerConfirmation = value;
                if (value)
                {
                    _bus.Publish(new WaitingForServerConfirmationMessage(this, _previewEntity));
                }
                else
                {
                    _bus.Publish(new ServerConfirmationReceivedMessage(this));
                }
            }
        }

        /// <summary>
        /// Deferred to the end of the frame by a coroutine, then handled as a changed cell.
        /// </summary>
        public Cell StartPosition
        {
            set
            {
                ServiceLocator.Instance.GetService<ICoroutineStarter>().StartCoroutine(DelayedOnCurrentCellChanged(value));
            }
        }

        /// <summary>
        /// True only when the preview exists and is still registered with the entity manager, so a
        /// preview that was already removed is not removed again.
        /// </summary>
        private bool PreviewPlaced
        {
            get
            {
                return _previewEntity != null && EntityManager.GetEntities().Contains(_previewEntity);
            }
        }

        /// <summary>
        /// Marks the mode started, which OnCurrentCellSet and CancelInternal require; arrows are
        /// drawn from whatever preview or bounds already exist.
        /// </summary>
        public override void Start()
        {
            _started = true;
            RenewArrows();
            ShowGrid();
            _bus.Publish(new PlacementStartedMessage(this, this));
        }

        /// <summary>
        /// Does not touch _oldTerrainValues, which CancelInternal still reads afterwards to roll
        /// back terrain.
        /// </summary>
        private void DeInitialize()
        {
            _cellsAttached.Clear();
            _entityAttachedTo = null;
            _lastEntityAttachedTo = null;
            _originalCellSet = null;
            _previewEntity = null;
            _prototypeId = 0;
            _cellSet = false;
            HideGrid();
        }

        /// <summary>
        /// Tears down in order: end waiting, remove the preview, stop, then clear arrows and
        /// highlights. The card and the attached entity are copied to locals first because
        /// DeInitialize nulls the static field.
        /// </summary>
        public void ServerConfirmed()
        {
            WaitingForServerConfirmation = false;
            RemovePreview();
            _started = false;
            ClearArrows();
            CleanUp();
            var card = _card;
            var attachedEntity = _entityAttachedTo;
            DeInitialize();
            // While the card still has count, a fresh instance continues placement, and its
            // constructor resets the shared fields again.
            if (card.Count > 0)
            {
                ServiceLocator.Instance.GetService<IInputManager>().StartInputMode(new EnclosureExtensionPlacementInputMode(card, false));
            }
            // Published only when an enclosure was extended, at that enclosure's origin cell.
            if (attachedEntity != null)
            {
                _bus.Publish(new PlacementFinishedMessage(this, attachedEntity.Spatial.Cell));
            }
        }

        /// <summary>
        /// Copies the card before Cancel, then restarts placement if the card still has count.
        /// </summary>
        public void ServerCanceled()
        {
            WaitingForServerConfirmation = false;
            ICard card = _card;
            Cancel();
            if (card.Count > 0)
            {
                ServiceLocator.Instance.GetService<IInputManager>().StartInputMode(new EnclosureExtensionPlacementInputMode(card, false));
            }
        }

        /// <summary>
        /// Arrow clicks stop being handled once committing starts. Without an attached enclosure no
        /// server call is made, but terrain changes are still committed.
        /// </summary>
        protected override void CommitInternal()
        {
            _token.Dispose();
            if (_entityAttachedTo != null)
            {
                WaitingForServerConfirmation = true;
                _entityAttachedTo.GetModule<EnclosureDataProvider>().CommitEnclosureExtension(_prototypeId, this);
            }
            // Only cells whose current terrain differs from the recorded value are sent, for
            // example cropland previewed as 0 under AutoDeleteAcre. With that setting off, the ids
            // match and nothing is committed.
            var commitCells = new List<Cell>();
            foreach (var cell in _oldTerrainValues.Keys)
            {
                var terrainId = _pathManager.GetTerrainId(cell);
                if (terrainId != _oldTerrainValues[cell])
                {
                    commitCells.Add(cell);
                }
            }
            if (commitCells.Count > 0)
            {
                _pathManager.CommitTerrainChanges(commitCells, null, true);
            }
        }

        /// <summary>
        /// The token is disposed even if the mode never started. Detach must run before
        /// DeInitialize, because DeInitialize drops _originalCellSet without restoring the
        /// enclosure's cells.
        /// </summary>
        protected override void CancelInternal()
        {
            _token.Dispose();
            if (!_started)
            {
                return;
            }
            Detach();
            RemovePreview();
            DeInitialize();
            _started = false;
            ClearArrows();
            // Restores each previewed cell to its recorded terrain id.
            foreach (var cell in _oldTerrainValues.Keys)
            {
                _pathManager.ResetTerrainPreview(new[]
                {
                    cell
                }, _oldTerrainValues[cell]);
            }
        }

        /// <summary>
        /// Clears both the valid and the invalid cell highlights.
        /// </summary>
        protected override void CleanUp()
        {
            _bus.Publish(new ShowValidCellsMessage(this, Enumerable.Empty<Cell>()));
            _bus.Publish(new ShowInvalidCellsMessage(this, Enumerable.Empty<Cell>()));
        }

        private IEnumerator DelayedOnCurrentCellChanged(Cell cell)
        {
            yield return new WaitForEndOfFrame();
            OnCurrentCellSet(cell, true);
        }

        /// <summary>
        /// Runs only while started and not waiting for the server, and skips unchanged cells unless
        /// an arrow click is pending.
        /// </summary>
        protected override void OnCurrentCellSet(Cell cell, bool changed)
        {
            base.OnCurrentCellSet(cell, changed);
            if (!_started || WaitingForServerConfirmation || !changed && _arrowDirection == Vector2.zero)
            {
                return;
            }
            // Detach comes first so that the neighbour and overlap checks in GetAttachingEntity
            // see the enclosure's original shape.
            Detach();
            if (_arrowDirection != Vector2.zero)
            {
                // An arrow offsets the last snapped cell, not the cursor cell, by the clicked
                // direction.
                cell = _currentCell.Translated((int)_arrowDirection.x, (int)_arrowDirection.y);
                _arrowDirection = Vector2.zero;
            }
            cell = SnapToBuildingZone(cell);
            _currentCell = cell;
            ReAttachOrPlacePreview(cell);
            _cellSet = true;
            if (_expansionBounds != null)
            {
                // The expansion bounds always cover the 4x4 block at the snapped cell.
                _expansionBounds.Reset(cell.X, cell.Y, 4, 4);
            }
            else
            {
                _expansionBounds = new Rectangle2D(cell.X, cell.Y, 4, 4);
            }
            // Order matters: validity and arrows read the attachment just made, and the terrain
            // preview reads the attached enclosure's extended cells.
            RenewInvalidCells();
            RenewArrows();
            UpdateTerrainPreview();
        }

        /// <summary>
        /// Rolls back the previous terrain preview before computing a new one. When nothing is
        /// attached it returns early and keeps the old keys, whose terrain now matches the recorded
        /// values.
        /// </summary>
        protected virtual void UpdateTerrainPreview()
        {
            if (_oldTerrainValues.Count > 0)
            {
                foreach (var cell in _oldTerrainValues.Keys)
                {
                    _pathManager.ResetTerrainPreview(new[]
                    {
                        cell
                    }, _oldTerrainValues[cell]);
                }
            }
            if (_entityAttachedTo == null)
            {
                return;
            }
            // Only even cells that are currently cropland are recorded; other terrain is left
            // alone.
            _oldTerrainValues.Clear();
            var cells = GetTerrainCellSet();
            foreach (var terrainCell in cells)
            {
                var terrainId = _pathManager.GetTerrainId(terrainCell);
                if (terrainId != PathManager.TERRAIN_TYPE_CROPLAND)
                {
                    continue;
                }
                _oldTerrainValues.Add(terrainCell, terrainId);
            }
            if (_settingsManager.Settings.AutoDeleteAcre)
            {
                // Previews the recorded cells as terrain 0; with the setting off they are recorded
                // but left unchanged.
                _pathManager.SetTerrainPreview(_oldTerrainValues.Keys, 0);
            }
        }

        /// <summary>
        /// Maps each occupied cell to the even-coordinate corner of its 2x2 block and drops
        /// duplicates; for example, occupied cells (5,7) and (4,6) both give (4,6).
        /// </summary>
        protected IEnumerable<Cell> GetTerrainCellSet()
        {
            var returnCells = new List<Cell>();
            foreach (var cell in _entityAttachedTo.Spatial.OccupiedCells)
            {
                var x = cell.X - MathUtil.PositiveModulo(cell.X, 2);
                var y = cell.Y - MathUtil.PositiveModulo(cell.Y, 2);
                var evenCell = Cell.GetCell(x, y);
                if (!returnCells.Contains(evenCell))
                {
                    returnCells.Add(evenCell);
                }
            }
            return returnCells;
        }

        /// <summary>
        /// Clamps the 4x4 block into the park rectangle. For example, cell_x 10 and width 20 give
        /// maxX 30: X 28 would reach 32, so it becomes 26, while X 5 passes the upper test but
        /// rises to 10. The minimum clamp runs last, so it wins if the park is narrower than 4.
        /// </summary>
        private Cell SnapToBuildingZone(Cell cell)
        {
            var minX = _parkManager.ParkData.cell_x;
            var minY = _parkManager.ParkData.cell_y;
            var maxX = _parkManager.ParkData.cell_width + minX;
            var maxY = _parkManager.ParkData.cell_height + minY;
            var x = cell.X + 4 <= maxX ? cell.X : maxX - 4;
            var y = cell.Y + 4 <= maxY ? cell.Y : maxY - 4;
            x = ((x < minX) ? minX : x);
            y = ((y < minY) ? minY : y);
            return Cell.GetCell(x, y);
        }

        private void RemovePreview()
        {
            if (!PreviewPlaced)
            {
                return;
            }
            EntityManager.RemoveEntity(_previewEntity);
            _previewEntity = null;
        }

        /// <summary>
        /// Extends an enclosure when one qualifies; otherwise falls back to the standalone preview.
        /// </summary>
        private void ReAttachOrPlacePreview(Cell newCell)
        {
            var attachingEntity = GetAttachingEntity(newCell);
            if (attachingEntity == null)
            {
                PlacePreview(newCell);
            }
            else
            {
                AttachTo(attachingEntity, newCell);
            }
        }

        /// <summary>
        /// Removes any standalone preview, records the enclosure's current local cells and rebuilds
        /// its spatial at the same origin from their union with the 16 new local cells. It is
        /// marked Preview so that Detach can restore it.
        /// </summary>
        private void AttachTo(GameEntity attaching, Cell newCell)
        {
            if (PreviewPlaced)
            {
                RemovePreview();
            }
            _originalCellSet = attaching.Spatial.LocalCells;
            _cellsAttached.Clear();
            _cellsAttached.AddRange(GetLocalCoreCells(attaching.Spatial.Cell, newCell));
            _entityAttachedTo = attaching;
            _lastEntityAttachedTo = _entityAttachedTo;
            var cellSet = new CellSet(0, 0, 0, 0);
            foreach (var cell in _originalCellSet)
            {
                cellSet.Add(cell.X, cell.Y, 1, 1);
            }
            foreach (var attachedCell in _cellsAttached)
            {
                cellSet.Add(attachedCell.X, attachedCell.Y, 1, 1);
            }
            attaching.CurrentState = GameEntityState.Preview;
            attaching.Spatial.Reset(attaching.Spatial.Cell.X, attaching.Spatial.Cell.Y, cellSet);
        }

        /// <summary>
        /// Converts the 4x4 block at previewCell into cells relative to originCell. For example,
        /// origin (8,4) and preview (12,4) give dx 4 and dy 0, so the local cells span x 4..7 and y
        /// 0..3.
        /// </summary>
        private IEnumerable<Cell> GetLocalCoreCells(Cell originCell, Cell previewCell)
        {
            var dx = previewCell.X - originCell.X;
            var dy = previewCell.Y - originCell.Y;
            var cellArray = new Cell[16];
            for (var index = 0; index < 4; ++index)
            {
                for (var index2 = 0; index2 < 4; ++index2)
                {
                    cellArray[index + index2 * 4] = Cell.GetCell(index + dx, index2 + dy);
                }
            }
            return cellArray;
        }

        /// <summary>
        /// Reuses one preview entity across moves, adds it to the entity manager only if it is
        /// absent, and clears the attachment.
        /// </summary>
        private void PlacePreview(Cell newCell)
        {
            if (_previewEntity == null)
            {
                _previewEntity = _factoryManager.GetFactory<EnclosureFactory>().GetPreviewEntity(_type);
            }
            _entityAttachedTo = null;
            if (!PreviewPlaced)
            {
                EntityManager.AddEntity(_previewEntity);
            }
            _previewEntity.Spatial.MoveTo(newCell);
            IEnumerable<NotPlacableReason> reasons;
            var invalidCells = _previewEntity.GetModule<IPlacableModule>().GetInvalidCells(out reasons).ToArray();
        }

        /// <summary>
        /// Searches the 16-cell ring directly outside the 4x4 block; the row above and the column
        /// to the left are skipped when the coordinate is 0.
        /// </summary>
        private GameEntity GetAttachingEntity(Cell newCell)
        {
            var coreCells = GetCoreCells(newCell);
            var neighbourCells = new List<Cell>();
            for (var index = 0; index <= 3; ++index)
            {
                if (newCell.Y > 0)
                {
                    neighbourCells.Add(Cell.GetCell(newCell.X + index, newCell.Y - 1));
                }
                neighbourCells.Add(Cell.GetCell(newCell.X + index, newCell.Y + 4));
            }
            for (var index2 = 0; index2 <= 3; ++index2)
            {
                if (newCell.X > 0)
                {
                    neighbourCells.Add(Cell.GetCell(newCell.X - 1, newCell.Y + index2));
                }
                neighbourCells.Add(Cell.GetCell(newCell.X + 4, newCell.Y + index2));
            }
            // Candidates are distinct non-ground entities on the ring, other than the preview,
            // that carry an enclosure container module.
            var candidates = neighbourCells.SelectMany(each => EntityManager.GetNonGroundEntitiesAt(each, false)).Except(Enumerable.Repeat(_previewEntity, 1)).ToArray().Distinct().Where((Func<GameEntity, bool>)(each => each.HasModule<EnclosureContainerModule>())).ToArray();
            // Keeps the previous enclosure while it is still a candidate, without a type check.
            // Otherwise it takes the first candidate whose EnclosureTypes equals _typeFlags.
            var gameEntity = (_lastEntityAttachedTo == null || !candidates.Contains(_lastEntityAttachedTo)) ? candidates.Where(each => each.GetModule<EnclosureDataProvider>().EnclosureTypes == _typeFlags).FirstOrDefault() : _lastEntityAttachedTo;
            if (gameEntity == null)
            {
                return null;
            }
            // The block must sit on the enclosure's 4-cell grid. An enclosure at (8,4) accepts
            // (12,4) because both X values leave 0 mod 4 and both Y values leave 0, but it rejects
            // (13,4).
            if (gameEntity.Spatial.Cell.X % 4 != newCell.X % 4 || gameEntity.Spatial.Cell.Y % 4 != newCell.Y % 4)
            {
                return null;
            }
            // Rejects an enclosure that already covers any of the block's cells.
            return gameEntity.Spatial.OccupiedCells.Intersect(coreCells).Any() ? null : gameEntity;
        }

        /// <summary>
        /// Absolute cells of the 4x4 block that starts at newCell, 16 in all.
        /// </summary>
        private static IEnumerable<Cell> GetCoreCells(Cell newCell)
        {
            var cellArray = new Cell[16];
            for (var index = 0; index < 4; ++index)
            {
                for (var index2 = 0; index2 < 4; ++index2)
                {
                    cellArray[(4 * index) + index2] = Cell.GetCell(newCell.X + index, newCell.Y + index2);
                }
            }
            return cellArray;
        }

        private EntityManager EntityManager
        {
            get
            {
                return (EntityManager)ServiceLocator.Instance.GetService<IInstanceManager>().Own.EntityManager;
            }
        }

        /// <summary>
        /// Restores the enclosure's cell set and Active state; _lastEntityAttachedTo is kept for
        /// the next search.
        /// </summary>
        private void Detach()
        {
            if (_entityAttachedTo == null)
            {
                return;
            }
            _entityAttachedTo.Spatial.Reset(_entityAttachedTo.Spatial.X, _entityAttachedTo.Spatial.Y, _originalCellSet);
            _originalCellSet = null;
            _cellsAttached.Clear();
            _entityAttachedTo.CurrentState = GameEntityState.Active;
            _entityAttachedTo = null;
        }

        /// <summary>
        /// Before the first cell set every cell counts. Afterwards only cells touching or inside
        /// the preview count, or the attached enclosure's cells when no preview is placed.
        /// </summary>
        public override bool IsHotZone(Cell cell)
        {
            return !_cellSet || (PreviewPlaced ? _previewEntity.Spatial.OccupiedCells.HasContactOrContains(cell) : _entityAttachedTo.Spatial.OccupiedCells.HasContactOrContains(cell));
        }

        public override bool ShouldScrollAtBorder
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Arrows frame the standalone preview, or the 4x4 expansion bounds when an enclosure is
        /// attached.
        /// </summary>
        public void RenewArrows()
        {
            if (PreviewPlaced)
            {
                _bus.Publish(new ShowMoveArrowsMessage(this, _previewEntity.Spatial.OccupiedCells));
            }
            else if (_expansionBounds != null)
            {
                _bus.Publish(new ShowMoveArrowsMessage(this, CellSetFromRect(_expansionBounds)));
            }
        }

        /// <summary>
        /// Clears both arrow kinds by publishing messages with no cells.
        /// </summary>
        protected void ClearArrows()
        {
            _bus.Publish(new ShowEntityHighlightArrowsMessage(this));
            _bus.Publish(new ShowMoveArrowsMessage(this, Enumerable.Empty<Cell>()));
        }

        /// <summary>
        /// Only stores the direction; the move happens on the next OnCurrentCellSet, which lets an
        /// unchanged cell through while a direction is pending.
        /// </summary>
        private void OnMoveArrowClicked(MoveArrowClickedMessage message)
        {
            _arrowDirection = message.Direction;
        }

        /// <summary>
        /// invalid starts true, so without an attached enclosure only Cancel is offered.
        /// </summary>
        protected virtual void RenewInvalidCells()
        {
            var enclosurePlacableModule = (_entityAttachedTo != null) ? _entityAttachedTo.GetModule<EnclosurePlacableModule>() : null;
            var invalid = true;
            if (enclosurePlacableModule != null)
            {
                IEnumerable<NotPlacableReason> reasons;
                var invalidCells = enclosurePlacableModule.GetInvalidCells(out reasons);
                invalid = invalidCells.Any();
                if (invalid)
                {
                    _bus.Publish(new ShowInvalidCellsMessage(this, invalidCells));
                    _bus.Publish(new ShowValidCellsMessage(this, enclosurePlacableModule.GetOccupiedCells().Except(invalidCells)));
                }
                else
                {
                    _bus.Publish(new ShowValidCellsMessage(this, enclosurePlacableModule.GetOccupiedCells()));
                    _bus.Publish(new ShowInvalidCellsMessage(this, Enumerable.Empty<Cell>()));
                }
            }
            else
            {
                _bus.Publish(new ShowValidCellsMessage(this, Enumerable.Empty<Cell>()));
                _bus.Publish(new ShowInvalidCellsMessage(this, Enumerable.Empty<Cell>()));
            }
            if (_entityAttachedTo != null)
            {
                // Walks the extended shape's inner rim, starting at the cell next to its
                // smallest-X then smallest-Y cell and heading in -X, consuming the outline in
                // 4-cell edges and corners.
                var rimCells = _entityAttachedTo.Spatial.LocalCells.GetInnerRimCells();
                var cell = rimCells.OrderBy(each => each.X).ThenBy(each => each.Y).First();
                rimCells = SubtractAllOuterRimcells(rimCells, Cell.GetCell(cell.X + 1, cell.Y), -1, 0);
                // Either blocked cells or a leftover rim disables Confirm.
                invalid = invalid || (rimCells.Count > 0);
            }
            ShowPlacementButtons(invalid);
        }

        /// <summary>
        /// Invalid shows only Cancel; valid shows Confirm and Cancel.
        /// </summary>
        protected virtual void ShowPlacementButtons(bool invalid)
        {
            var service = ServiceLocator.Instance.GetService<IMessageBus>();
            if (invalid)
            {
                service.Publish(new SetPlacementButtonActiveMessage(this, PlacementButtonTypes.Cancel, null));
            }
            else
            {
                service.Publish(new SetPlacementButtonActiveMessage(this, PlacementButtonTypes.Confirm | PlacementButtonTypes.Cancel, null));
            }
        }

        protected void ShowGrid()
        {
            ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowGridMessage(this));
        }

        protected void HideGrid()
        {
            ServiceLocator.Instance.GetService<IMessageBus>().Publish(new HideGridMessage(this));
        }

        /// <summary>
        /// Before the first cell set this reports the block at (0,0).
        /// </summary>
        public IEnumerable<Cell> OccupiedCells
        {
            get
            {
                return GetCoreCells(_currentCell ?? Cell.GetCell(0, 0));
            }
        }

        public void Flip()
        {
        }

        /// <summary>
        /// Collects every cell of the rectangle, for example 16 for the expansion bounds.
        /// </summary>
        private CellSet CellSetFromRect(Rectangle2D rect)
        {
            var cellSet = new CellSet(0, 0, 0, 0);
            for (var index = 0; index < rect.Width; ++index)
            {
                for (var index2 = 0; index2 < rect.Height; ++index2)
                {
                    cellSet.Add(Cell.GetCell(index + rect.X, index2 + rect.Y));
                }
            }
            return cellSet;
        }

        /// <summary>
        /// Tries an edge, then an outer corner, then an inner corner at cell heading (dx,dy). A
        /// match removes its cells and recurses from the next segment; once the cell ahead is
        /// removed, the later tries fail their first check. For a lone 4x4 rim over 0..3, starting
        /// at (1,0) heading -X, the edge fails at (-1,0). The outer corner then removes (1,0),
        /// (0,0) and (0,1) and turns to +Y at (0,2); three more outer corners empty all 12 cells.
        /// </summary>
        private CellSet SubtractAllOuterRimcells(CellSet rimCells, Cell cell, int dx, int dy)
        {
            rimCells = ConditionallyAppendEdgeAndContinue(rimCells, cell, dx, dy);
            rimCells = ConditionallyAppendOuterCornerAndContinue(rimCells, cell, dx, dy);
            rimCells = ConditionallyAppendInnerCornerAndContinue(rimCells, cell, dx, dy);
            return rimCells;
        }

        private CellSet ConditionallyAppendInnerCornerAndContinue(CellSet rimCells, Cell cell, int dx, int dy)
        {
            // An empty set ends the walk.
            if (!rimCells.Any())
            {
                return rimCells;
            }
            // Inner corner: the cell ahead, the cell two ahead, and the two cells after turning
            // right from there must all be rim cells.
            var cellArray = new[]
            {
                Cell.GetCell(cell.X + dx, cell.Y + dy),
                Cell.GetCell(cell.X + (2 * dx), cell.Y + (2 * dy)),
                Cell.GetCell((cell.X + (2 * dx)) + GetRightRotatedDx(dx, dy), (cell.Y + (2 * dy)) + GetRightRotatedDy(dx, dy)),
                Cell.GetCell((cell.X + (2 * dx)) + (2 * GetRightRotatedDx(dx, dy)), (cell.Y + (2 * dy)) + (2 * GetRightRotatedDy(dx, dy)))
            };
            if (cellArray.Any(each => !rimCells.Contains(each)))
            {
                return rimCells;
            }
            rimCells.Remove(cell);
            foreach (var rimCell in cellArray)
            {
                rimCells.Remove(rimCell);
            }
            // The five cells are removed, and the walk turns right and resumes three cells along
            // the new heading.
            return SubtractAllOuterRimcells(rimCells, Cell.GetCell((cell.X + (2 * dx)) + (3 * GetRightRotatedDx(dx, dy)), (cell.Y + (2 * dy)) + (3 * GetRightRotatedDy(dx, dy))), GetRightRotatedDx(dx, dy), GetRightRotatedDy(dx, dy));
        }

        private CellSet ConditionallyAppendOuterCornerAndContinue(CellSet rimCells, Cell cell, int dx, int dy)
        {
            if (!rimCells.Any())
            {
                return rimCells;
            }
            // Outer corner: the cell ahead and the cell to its left must be rim cells.
            var cellArray = new[]
            {
                Cell.GetCell(cell.X + dx, cell.Y + dy),
                Cell.GetCell((cell.X + dx) + GetLeftRotatedDx(dx, dy), (cell.Y + dy) + GetLeftRotatedDy(dx, dy))
            };
            if (cellArray.Any(each => !rimCells.Contains(each)))
            {
                return rimCells;
            }
            rimCells.Remove(cell);
            foreach (var rimCell in cellArray)
            {
                rimCells.Remove(rimCell);
            }
            // The three cells are removed, and the walk turns left and resumes two cells along.
            return SubtractAllOuterRimcells(rimCells, Cell.GetCell((cell.X + dx) + (2 * GetLeftRotatedDx(dx, dy)), (cell.Y + dy) + (2 * GetLeftRotatedDy(dx, dy))), GetLeftRotatedDx(dx, dy), GetLeftRotatedDy(dx, dy));
        }

        private CellSet ConditionallyAppendEdgeAndContinue(CellSet rimCells, Cell cell, int dx, int dy, bool inner = false)
        {
            if (!rimCells.Any())
            {
                return rimCells;
            }
            // Edge: four cells in a row from cell must all be rim cells; they are then removed and
            // the walk continues four cells ahead in the same heading.
            for (var index = 0; index <= 3; ++index)
            {
                if (!rimCells.Contains(Cell.GetCell(cell.X + (dx * index), cell.Y + (dy * index))))
                {
                    return rimCells;
                }
            }
            for (var index2 = 0; index2 <= 3; ++index2)
            {
                rimCells.Remove(Cell.GetCell(cell.X + (dx * index2), cell.Y + (dy * index2)));
            }
            return SubtractAllOuterRimcells(rimCells, Cell.GetCell(cell.X + (dx * 4), cell.Y + (dy * 4)), dx, dy);
        }

        /// <summary>
        /// Left rotation maps (dx,dy) to (dy,-dx), so (-1,0) becomes (0,1); this returns the x
        /// part.
        /// </summary>
        private static int GetLeftRotatedDx(int dx, int dy)
        {
            return dx != 0 ? 0 : dy;
        }

        /// <summary>
        /// Right rotation maps (dx,dy) to (-dy,dx), so (-1,0) becomes (0,-1); this returns the x
        /// part.
        /// </summary>
        private static int GetRightRotatedDx(int dx, int dy)
        {
            return dx != 0 ? 0 : -dy;
        }

        /// <summary>
        /// The y part of the left rotation, -dx when moving along x.
        /// </summary>
        private static int GetLeftRotatedDy(int dx, int dy)
        {
            return dy != 0 ? 0 : -dx;
        }

        /// <summary>
        /// The y part of the right rotation, dx when moving along x.
        /// </summary>
        private static int GetRightRotatedDy(int dx, int dy)
        {
            return dy != 0 ? 0 : dx;
        }
    }
}
