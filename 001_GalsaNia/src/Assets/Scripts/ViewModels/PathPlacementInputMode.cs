/*
 * Runs an interactive placement of path tiles in 2x2 blocks. Cursor moves and presses arrive
 * through OnCurrentCellSet and SetDown, which snap the cell to an even-aligned block inside the
 * park, preview the block through the path manager and record the path id it had before. Pending
 * cells collect in _toAdd and the previous ids in _oldValues, so CancelInternal can restore every
 * previewed block. CommitInternal sends the pending cells on and raises
 * WaitingForServerConfirmation. ServerConfirmed or ServerCanceled then clear the overlays and,
 * while the card still has copies, start a fresh mode that carries the trail forward.
 */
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
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Rewards.Messages;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Services;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.ViewModels {
	public class PathPlacementInputMode : InputMode, IStartPositionInputMode, IServerDataChangeConfirm, IPlacementInputMode {

		/// <summary>
		/// Card names ending with this text, compared in upper case, give a path id of 0 instead of
		/// the card id.
		/// </summary>
		protected const string SuffixNone = "NONE";

		protected readonly ICard _card;

		/// <summary>
		/// Cells of the 2x2 block currently under the cursor; its first entry is the block's
		/// even-aligned origin.
		/// </summary>
		protected readonly List<Cell> _lastCellSet;
		/// <summary>
		/// Every cell whose preview has been applied and that will be sent on commit.
		/// </summary>
		protected readonly HashSet<Cell> _toAdd;
		protected bool _place;
		/// <summary>
		/// Path id each previewed block had before, keyed by the block's origin cell; used to undo
		/// the preview on removal or cancel.
		/// </summary>
		protected readonly Dictionary<Cell, int> _oldValues;
		protected int _pathId;

		protected IPathManager _pathManager;
		protected IParkManager _parkManager;

		/// <summary>
		/// Static, so OpenServerConfirmations counts pending commits across every placement mode
		/// instance.
		/// </summary>
		private static int _openConfirmations;

		//for better follow of cursor trail
		protected Cell[] _prevCells = new Cell[2];

		protected bool _validPlacement;
		/// <summary>
		/// Stays true until the first SetDown; while true every cell is hot and hovering swaps the
		/// single previewed block.
		/// </summary>
		protected bool _drag = true;

		protected bool _waitingForServerConfirmation;

		protected IMessageBus _bus;
		protected bool _started;

		private IInstanceManager _instanceManager;
		/// <summary>
		/// Node count of the path network, refreshed after each added block and checked in
		/// CommitInternal.
		/// </summary>
		private int _pathNodeCount;

		public PathPlacementInputMode(ICard card, Cell[] prevCells = null) {
			_bus = ServiceLocator.Instance.GetService<IMessageBus>();
			_card = card;
			// Example: a card named "path_none" gets id 0; any other name keeps card.Id.
			_pathId = card.name.ToUpperInvariant().EndsWith(SuffixNone) ? 0 : card.Id;
			_lastCellSet = new List<Cell>(4);
			_toAdd = new HashSet<Cell>();
			_oldValues = new Dictionary<Cell, int>();
			_pathManager = ServiceLocator.Instance.GetService<IInstanceManager>().Own.PathManager;
			_parkManager = ServiceLocator.Instance.GetService<IInstanceManager>().Own.ParkManager;
			_instanceManager = ServiceLocator.Instance.GetService<IInstanceManager>();

			// A restarted placement hands over its trail here: index 0 is the newest cell, index 1
			// the one before.
			if (prevCells != null) {
				_prevCells = prevCells;
			}
		}

		public ICard Card {
			get { return _card; }
		}

		public static int OpenServerConfirmations {
			get { return _openConfirmations; }
		}

		public bool WaitingForServerConfirmation {
			get {
				return _waitingForServerConfirmation;
			}
			// Each assignment moves the shared counter by one even if the value does not change,
			// so every true must be matched by exactly one false.
			set {
				_waitingForServerConfirmation = value;

				if (value) {
					_openConfirmations++;
					_bus.Publish(new WaitingForServerConfirmationMessage(this, null));
				}
				else {
					_openConfirmations--;
					_bus.Publish(new ServerConfirmationReceivedMessage(this));
				}
			}
		}

		#region Input Mode Methods

		public override void Start() {
			//Closing a building means we are continuing a placement before and the prevCells array is set correctly.
			if (_prevCells[0] != null && _prevCells[1] != null) {
				// _started is set only at the end of the frame, so the mouse-move event arriving
				// right after the mode starts is redirected to the extrapolated cell in
				// OnCurrentCellSet.
				ServiceLocator.Instance.GetService<ICoroutineStarter>().StartCoroutine(PostStart());
			}

			ShowGrid();
			_bus.Publish(new PlacementStartedMessage(this, this));
		}

		private IEnumerator PostStart() {
			yield return new WaitForEndOfFrame();
			_started = true;
		}

		/// <summary>
		/// Publishes the current block so move arrows are drawn around it; ClearArrows sends an
		/// empty set instead.
		/// </summary>
		public void RenewArrows() {
            ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowMoveArrowsMessage(this, _lastCellSet));
			
		}

		protected void ClearArrows() {
			IMessageBus bus = ServiceLocator.Instance.GetService<IMessageBus>();
			bus.Publish(new ShowMoveArrowsMessage(this, Enumerable.Empty<Cell>()));
		}

		public virtual void ServerConfirmed() {
			WaitingForServerConfirmation = false;
			ClearArrows();
			ClearInValidCells();
			HideGrid();

			// The focus target is the column right of the current block: for a block spanning X 4
			// and 5, newX becomes 6, paired with the block's first Y.
			int newX = Int32.MinValue;
			foreach (Cell cell in _lastCellSet) {
				newX = Math.Max(newX, cell.X);
			}
			newX++;

			// Re-position the Arrow after the placement is done
			ServiceLocator.Instance.GetService<IMessageBus>().Publish(new PlacementFinishedMessage(
				this, Cell.GetCell(_lastCellSet.First().X, _lastCellSet.First().Y)
            ));

			// Only when copies of the card remain does the camera move there and a new mode start.
			if (_card.Count > 0) {
				ServiceLocator.Instance.GetService<IMessageBus>().Publish(new FocusMessage(Cell.GetCell(newX, _lastCellSet.First().Y), this));
				RestartPlacement();
			}
		}

		public virtual void ServerCanceled() {
			WaitingForServerConfirmation = false;

			if (_card.Count > 0) {
				// Same focus target as in ServerConfirmed: one column right of the block's largest
				// X.
				int newX = Int32.MinValue;
				foreach (Cell cell in _lastCellSet) {
					newX = Math.Max(newX, cell.X);
				}
				newX++;

				Cancel();
				ServiceLocator.Instance.GetService<IMessageBus>().Publish(new FocusMessage(Cell.GetCell(newX, _lastCellSet.First().Y), this));

				RestartPlacement();
			}
		}

		/// <summary>
		/// The new mode gets a pending cell as its newest trail entry and this mode's newest as the
		/// older one, so its DetermineNextCell continues in the same direction. If nothing was
		/// pending, the first slot is null and the new mode does not extrapolate.
		/// </summary>
		protected virtual void RestartPlacement() {
			//Function call prevents infinite loop due to recursion of start action notification
			ServiceLocator.Instance.GetService<IInputManager>().StartInputMode(new PathPlacementInputMode(_card, new Cell[] { _toAdd.FirstOrDefault(), _prevCells[0] }));
		}

		protected override void CommitInternal() {
			// The flag is raised before branching; the error branch lowers it directly and the
			// empty branch through ServerCanceled.
			WaitingForServerConfirmation = true;
			if (_toAdd.Count > 0) {
                // With a path id of 0, a network of four or fewer nodes, as counted after the last
                // added block, is not committed; the preview is undone and an error popup is shown
                // instead.
                if (_pathId == 0 && _pathNodeCount <= 4) {
                    WaitingForServerConfirmation = false;
                    CancelInternal();
					Cancel();
                    ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowPopupMessage(
                            this,
                            new NotificationConfig(typeof(StandardNotification),
                                new NotificationButton[] {
                                    new NotificationButton(
                                        "   " + Loca.Get("alert_button_ok") + "   ", null, true, null, "button_ok"
                                    )
                                },
                                new StandardNotificationData{
                                    Title = Loca.Get("path_error_popup_title"),
                                    Content = Loca.Get("path_error_popup_text"),
                                    Icon = "error"
                                }
                            )
                        )
                    );
                }
                else {
                    // This mode is passed along as the receiver of the server's answer.
                    _pathManager.CommitPathNetworkChanges(_toAdd, this);
                }
			}
			else {
				ServerCanceled();
			}
		}

		protected override void CancelInternal() {
			// Rebuilds each previewed block from its origin key and writes back the path id it had
			// before the preview.
			foreach (Cell cell in _oldValues.Keys) {
				_pathManager.ResetPathPreview(GetCellSet(cell), _oldValues[cell]);
			}

			ClearArrows();
			ClearInValidCells();
			HideGrid();
		}

		protected override void CleanUp() {

		}

		public override bool IsHotZone(Cell cell) {
			// After the first press, only cells within a DistanceSqr of 8.01 of some block cell
			// count; the small excess keeps a value of exactly 8 inside.
			return _drag || _lastCellSet.Any(each => each.DistanceSqr(cell) <= 8.01);
		}

		protected override void OnCurrentCellSet(Cell cell, bool changed) {
			base.OnCurrentCellSet(cell, changed);

			// Input is ignored while a commit is pending.
			if (WaitingForServerConfirmation || cell == null) {
				return;
			}

			//Prevent initial wrong cell set from OnCurrentCellSet with mouse move event
			if (!_started && _prevCells[0] != null && _prevCells[1] != null) {
				// If extrapolation yields null because the previous cells were not neighbouring
				// blocks, the raw cell is used.
				cell = DetermineNextCell() ?? cell;
			}
			cell = SnapToBuildingZone(cell);

			IEnumerable<Cell> cellSet = GetCellSet(cell);
			// Nothing is rebuilt while the cursor stays within the same block.
			if (cellSet.All(newCell => _lastCellSet.Contains(newCell))) {
				return;
			}

			// Until the first press the old block is dropped before the new one is previewed, so a
			// hover shows one pending block at a time.
			if (_drag) {
				ConditionallyRemoveSet(_lastCellSet);
				_lastCellSet.Clear();
				_lastCellSet.AddRange(cellSet);
				ConditionallyAddSet(_lastCellSet);
			}

			// The block is set again after the hover swap so the press logic below works on the
			// current block.
			_lastCellSet.Clear();
			_lastCellSet.AddRange(GetCellSet(cell));

			// After a press, _place decides whether moving paints blocks or erases them; erasing
			// only undoes blocks that are still pending.
			if (_place) {
				ConditionallyAddSet(_lastCellSet);
			}
			else if (!_drag) {
				ConditionallyRemoveSet(_lastCellSet);
			}

			IEnumerable<Cell> invalidcells = RenewInvalidCells();

			// Valid only with at least one pending cell and no blocked cell in the current block.
			_validPlacement = _toAdd.Any() && !invalidcells.Any();

			RenewArrows();
		}

		/// <summary>
		/// Both trail cells are rounded down to even block origins, and their difference is added
		/// to the newest cell. Example: newest (6,4) and older (4,5) give origins (6,4) and (4,4),
		/// a difference of (2,0) and a result of (8,4). A difference above 2 on either axis returns
		/// null.
		/// </summary>
		private Cell DetermineNextCell() {
            int x_0 = RoundToEven(_prevCells[0].X);
            int x_1 = RoundToEven(_prevCells[1].X);
            int xdiff = x_0 - x_1;
            int y_0 = RoundToEven(_prevCells[0].Y);
            int y_1 = RoundToEven(_prevCells[1].Y);
            int ydiff = y_0 - y_1;

			if (Math.Abs(xdiff) > 2 || Math.Abs(ydiff) > 2)
			{
				return null;
			}

			//This branch for cells[0] + 1 set
			return Cell.GetCell(_prevCells[0].X + xdiff, _prevCells[0].Y + ydiff);
		}

        /// <summary>
        /// Floors before doubling, so 5 gives 4 and -3 gives -4, because the floor of -1.5 is -2.
        /// </summary>
        private int RoundToEven(int i) {
            int j = (int)Math.Floor(i / 2.0);
            return j * 2;
        }

		/// <summary>
		/// since cell positions in server db model are odd-numbered (hotfix solution)
		/// </summary>
		private Cell SnapToBuildingZone(Cell cell) {
			int l = _parkManager.ParkData.cell_x;
			int t = _parkManager.ParkData.cell_y;
			int r = _parkManager.ParkData.cell_width + l;
			int b = _parkManager.ParkData.cell_height + t;

			// Clamps so a 2-cell block fits between l and an exclusive r: with cell_x 0 and
			// cell_width 20, X 19 becomes 18 and X -3 becomes 0.
			int x = cell.X + 2 <= r ? cell.X : r - 2;
			int y = cell.Y + 2 <= b ? cell.Y : b - 2;
			//road or field can be placed at the very corner of the park if clicked from outside of the park
			x = x >= l ? x : l;
			y = y >= t ? y : t;

			return Cell.GetCell(x, y);
		}

		private IEnumerable<Cell> RenewInvalidCells() {
			// A block cell counts as blocked if any non-ground entity stands on it.
			IEnumerable<Cell> invalidcells = _lastCellSet.Where(each => EntityManager.GetNonGroundEntitiesAt(each, true).Any());

			bool invalid = invalidcells.Any() || _toAdd.Count == 0;

			// With nothing pending the whole block is marked invalid; otherwise only the blocked
			// cells are. Both messages are always sent so each one replaces what the previous move
			// showed.
			if (invalid) {
				if (_toAdd.Count == 0) {
					ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowInvalidCellsMessage(this, _lastCellSet));
					ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowValidCellsMessage(this, Enumerable.Empty<Cell>()));
				}
				else {
					ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowInvalidCellsMessage(this, invalidcells));
					ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowValidCellsMessage(this, _lastCellSet.Except(invalidcells)));
				}
			}
			else {
				ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowValidCellsMessage(this, _lastCellSet));
				ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowInvalidCellsMessage(this, Enumerable.Empty<Cell>()));
			}

			ShowPlacementButtons(invalid);

			return invalidcells;
		}

		protected virtual void ShowPlacementButtons(bool invalid) {
            IMessageBus bus = ServiceLocator.Instance.GetService<IMessageBus>();
			// An invalid block offers only Cancel; a valid one also offers Confirm.
			if (invalid) {
                bus.Publish(new SetPlacementButtonActiveMessage(this, PlacementButtonTypes.Cancel, null));
			}
			else {
                bus.Publish(new SetPlacementButtonActiveMessage(this, PlacementButtonTypes.Confirm | PlacementButtonTypes.Cancel, null));
			}
		}

		protected void ClearInValidCells() {
            ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowInvalidCellsMessage(this, Enumerable.Empty<Cell>()));
			ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowValidCellsMessage(this, Enumerable.Empty<Cell>()));
		}

		public override bool ShouldScrollAtBorder {
			get {
				return true;
			}
		}

		protected virtual void ConditionallyRemoveSet(IList<Cell> cells) {
			if (!cells.Any()) {
				return;
			}

			// Blocks are tracked by their first cell; a block is undone only if it is pending and
			// still previews this mode's path id.
			if (!_toAdd.Contains(cells.First())) {
				return;
			}

			if (_pathManager.GetPathCardId(cells.First()) != _pathId) {
				return;
			}

			foreach (Cell cell in cells) {
				_toAdd.Remove(cell);
			}

			// Restores the id saved when the block was added, then drops the key so the block can
			// be added again.
			_pathManager.ResetPathPreview(cells, _oldValues[cells.First()]);
			_oldValues.Remove(cells.First());
		}

		protected virtual void ConditionallyAddSet(IList<Cell> cells) {
			if (!cells.Any()) {
				return;
			}

			// No new preview once the card has no copies left.
			if (_card.Count == 0) {
				return;
			}

			if (_toAdd.Contains(cells.First())) {
				return;
			}

			// Blocks that already carry this path id are skipped, so they are neither sent nor
			// recorded.
			if (_pathManager.GetPathCardId(cells.First()) == _pathId) {
				return;
			}

			// The previous id must be recorded before the preview overwrites it; Dictionary.Add
			// would throw for an origin that is already a key.
			_oldValues.Add(cells.First(), _pathManager.GetPathCardId(cells.First()));
			foreach (Cell cell in cells) {
				_toAdd.Add(cell);
			}

            // Refreshes the node count used by the check in CommitInternal.
            _pathNodeCount = _instanceManager.Own.PathNetwork.GetNodeCount(-100);
			_pathManager.SetPathPreview(cells, _pathId);
		}

		private IEntityManager EntityManager {
			get {
				return ServiceLocator.Instance.GetService<IInstanceManager>().Own.EntityManager;
			}
		}

		public override void SetDown(bool down, Cell cell) {
			base.SetDown(down, cell);

			// Any press or release ends the hover phase.
			_drag = false;
			if (down) {
				// Pressing on a pending cell switches to erasing; pressing anywhere else switches
				// to painting.
				_place = !_toAdd.Contains(cell);
			}
		}

		/// <summary>
		/// Rounds down to the even-aligned 2x2 block and yields the origin first, which the
		/// origin-keyed bookkeeping relies on. Example: (5,3) yields (4,2), (4,3), (5,2), (5,3).
		/// </summary>
		protected static IEnumerable<Cell> GetCellSet(Cell cell) {
			int x = cell.X - MathUtil.PositiveModulo(cell.X, 2);
			int y = cell.Y - MathUtil.PositiveModulo(cell.Y, 2);

			yield return Cell.GetCell(x, y);
			yield return Cell.GetCell(x, y + 1);
			yield return Cell.GetCell(x + 1, y);
			yield return Cell.GetCell(x + 1, y + 1);
		}

        /// <summary>
        /// Forces painting mode and previews the block at the given cell as if the cursor had moved
        /// there.
        /// </summary>
        public Cell StartPosition {
            set {
                _place = true;
                OnCurrentCellSet(value, true);
            }
        }
		#endregion Input Mode Methods

		#region IPlacementMethods

        public IEnumerable<Cell> OccupiedCells {
            get {
                return _lastCellSet;
            }
        }

        public void Flip() {

        }

        #endregion

        protected void ShowGrid() {
            ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowGridMessage(this));
        }

        protected void HideGrid() {
            ServiceLocator.Instance.GetService<IMessageBus>().Publish(new HideGridMessage(this));
        }
	}
}
