/*
 * Lets the player place plant cards, either one at a time through the base card mode or in two
 * batch modes. StartMulti sets MultiStart, and each MoveTo then fills a rectangle of positions two
 * cells apart, from that start toward the pointer, until the card count is used up.
 * StartDragPlacement sets DragPlacementStart, and each MoveTo then adds one more footprint through
 * UpdateCellLists. In either batch mode, CommitInternal sends a single "createPlants" action for
 * all valid even-coordinate cells, and ServerCommit removes previews and commits the changed
 * terrain. Cropland previews are remembered in _oldTerrainValues so that cancelling can restore
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.ViewModels;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Input.Messages;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Rewards.Messages;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using UnityEngine;

namespace GalsaNia.Quatatia.Park.Plants
{
	public class PlantPlacementInputMode : CardPlacementInputmode
	{
		/// <summary>
		/// Batch mode flags: at most one is expected to be non-null. While both are null, the
		/// overrides fall through to the base single-placement behaviour.
		/// </summary>
		public Cell MultiStart = null;
		public Cell DragPlacementStart = null;

		public PlantPlacementInputMode(ICard card, IFactoryManager factoryManager, bool drag, bool flip = false,
	        bool discardFirstInvalidMsg = true, Cell[] previousCells = null) 
            : base(card, factoryManager, drag, flip, discardFirstInvalidMsg, previousCells, 2, false)
	    {
			_allInvalidCells = new List<Cell> ();
			_allValidCells = new List<Cell> ();
			_placementCells = new List<Cell> ();
			_placementCellSets = new Stack<CellSet> ();

			_moveLock = false;
	    }


		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="PlantPlacementInputMode"/> can be placed.
		/// </summary>
		/// <value><c>true</c> if can place; otherwise, <c>false</c>.</value>
		public bool CanPlace { get; set; }

        /// <summary>
        /// Cells that pass the blocking checks in a batch mode. CommitInternal and the terrain
        /// preview both read this list.
        /// </summary>
        private List<Cell> _allValidCells;
        private List<Cell> _allInvalidCells;
        /// <summary>
        /// Footprint cells accepted during drag placement. The code counts placed plants as Count /
        /// 4, so each footprint is taken to be four cells; 12 cells means 3 plants.
        /// </summary>
        private List<Cell> _placementCells;
        private Stack<CellSet> _placementCellSets;

		private Cell _previousCell;
		private bool _firstMove = true;
		private GameEntity _startEntity;
		/// <summary>
		/// Built lazily, and holds the moving preview and the start copy so that neither counts as
		/// blocking its own footprint.
		/// </summary>
		private GameEntity[] _excludeEntities;
		/// <summary>
		/// Holds the moving preview between CommitInternal, which swaps it out of _entity, and
		/// ServerCommit, which removes it.
		/// </summary>
		private GameEntity _dragging;

		private bool _moveLock = false;

		/// <summary>
		/// Pins a preview copy at the current cell as the rectangle's fixed corner, then moves the
		/// current cell diagonally by two so that the first area spans more than one position.
		/// </summary>
		public void StartMulti() {
			Cell multiStart = this._entity.Spatial.Cell;
			MultiStart = multiStart;

			_startEntity = CreateCopy();
			_startEntity.Spatial.MoveTo(MultiStart);

			// Steps back instead of forward when the forward step would reach the park width. With
			// cell_width 20 and X 18, 18 + 2 >= 20, so the target X becomes 16.
			int targetX = this._entity.Spatial.Cell.X + 2 >= this._parkManager.ParkData.cell_width ? this._entity.Spatial.Cell.X - 2 : this._entity.Spatial.Cell.X + 2;
			int targetY = this._entity.Spatial.Cell.Y + 2 >= this._parkManager.ParkData.cell_height ? this._entity.Spatial.Cell.Y - 2 : this._entity.Spatial.Cell.Y + 2;
			this.OnCurrentCellSet (Cell.GetCell(targetX, targetY), true);
		}

		/// <summary>
		/// The early return keeps a second call from replacing the start copy and adding the start
		/// footprint twice.
		/// </summary>
		public void StartDragPlacement() {
			if (DragPlacementStart != null) {
				return;
			}

			ParkInputComponent.Instance.Locked = false;

			Cell dragPlacementStart = this._entity.Spatial.Cell;
			DragPlacementStart = dragPlacementStart;

			_startEntity = CreateCopy();
			_startEntity.Spatial.MoveTo(DragPlacementStart);

			// Keyed on the top-left cell, so the start footprint is added to the lists at most
			// once.
			if (!_placementCells.Contains(_startEntity.Spatial.OccupiedCells.GetTopLeftCell())) {
                _placementCells.AddRange(_startEntity.Spatial.OccupiedCells);
                _allValidCells.AddRange(_startEntity.Spatial.OccupiedCells);
				_placementCellSets.Push (_startEntity.Spatial.OccupiedCells);
			}

			_bus.Publish(new ShowScrollingMessageMessage(
					this,
					Loca.Get("drag_placement_text"),
					Color.white,
					this._entity.Spatial.Cell,
					new Vector2(),
					0.8f,
					1.5f
				)
			);

			// With fewer than two cards, the start plant uses the only card, so a remaining count
			// of zero is shown at once.
			if (this._card.Count < 2) {
				_bus.Publish(new ShowScrollingMessageMessage(
					this,
					0 + " " + Loca.Get(this._card.name + "_name"),
					Color.white,
					this._entity.Spatial.Cell,
					new Vector2(),
					0.5f,
					0.8f
					)
				);
			}

			this.ShowPlacementButtons(false);
		}
        
		/// <summary>
		/// The copy is in Preview state, and it marks the fixed start while _entity keeps following
		/// the pointer.
		/// </summary>
		private GameEntity CreateCopy()
		{
			var entity = this._factoryManager.CreateNewEntityFromCard(this._card);
			entity.CurrentState = GameEntityState.Preview;
			return entity;
		}

		/// <summary>
		/// After a batch commit, this clears the overlays and the dragged preview, then commits
		/// terrain only for cells whose terrain now differs from the remembered value. Entity here
		/// is the start copy, which CommitInternal swapped in, so that copy is the one switched to
		/// Default.
		/// </summary>
		protected override void ServerCommit()
		{
			if (_startEntity == null) {
				base.ServerCommit ();
				return;
			}

			_started = false;
			ClearInValidCells();
            ClearArrows();
            this.HideGrid();

			if (_dragging != null) {
				EntityManager.RemoveEntity(_dragging);
			}


			List<Cell> restoreCells = new List<Cell>();
			foreach (Cell c in _oldTerrainValues.Keys)
			{
				int currentTerrain = this._pathManager.GetTerrainId(c);
				if (currentTerrain != _oldTerrainValues[c])
				{
					restoreCells.Add(c);
				}
			}

			if (restoreCells.Count > 0 && !this._settingsManager.Settings.NoAutoAcre)
			{
				this._pathManager.CommitTerrainChanges(restoreCells, null, true);
			}

			_dragging = null;

			ServiceLocator.Instance.GetService<IMessageBus>().Publish<PlacementFinishedMessage>(new PlacementFinishedMessage(this, Cell.GetCell(Entity.Spatial.Cell.X, Entity.Spatial.Cell.Y)));
			Entity.CurrentState = GameEntityState.Default;
			ServiceLocator.Instance.GetService<IMessageBus>().Publish(new EntityStateChangedMessage(this, Entity));
		}

		/// <summary>
		/// Swaps _entity to the start copy, so the server confirmation and the later state change
		/// apply to it and not to the moving preview.
		/// </summary>
		protected override void CommitInternal()
		{
			if (MultiStart == null && DragPlacementStart == null) {
				base.CommitInternal ();
				return;
			}

			_dragging = Entity;
			_entity = _startEntity;

			WaitingForServerConfirmation = true;

            List<PlantCell> plantCells = new List<PlantCell>();

			var plant = Entity.GetModule<PlantDataProvider> ();
            foreach (Cell c in _allValidCells) {
				// Only cells with both coordinates even are sent. For example, a footprint
				// (4,6),(5,6),(4,7),(5,7) contributes just (4,6), so each two-step placement
				// yields one entry.
				if (c.X % 2 != 0 || c.Y % 2 != 0) {
					continue;
				}

				plantCells.Add (new PlantCell () { CellX = c.X, CellY = c.Y });

				if (this._settingsManager.Settings.NoAutoAcre == false)
				{
					this._pathManager.SetTerrainPreview(new [] { c }, PathManager.TERRAIN_TYPE_CROPLAND);
				}
			}

			var commandData = new Dictionary<string, object> ();
			commandData.Add ("action", "createPlants");
			commandData.Add ("prototype_id", plant.Template.id);
			commandData.Add ("cells", plantCells);

			ServiceLocator.Instance.GetService<ExecutionBatchManager> ().ImmediateBatch.AddBatchActionForEntity (plant, Entity.Spatial.Cell.X, Entity.Spatial.Cell.Y, commandData, this); 
		}

        /// <summary>
        /// Opens a fresh single-placement mode, with drag off, and seeds it with the current cell
        /// and the first previous cell.
        /// </summary>
        protected override void RestartAfterCommit()
        {
			if (Entity.Spatial != null)
			{
				var inputManager = ServiceLocator.Instance.GetService<IInputManager>();
				Cell[] previousCells = new [] { Entity.Spatial.Cell, _prevCells[0] };
				inputManager.StartInputMode(new PlantPlacementInputMode(_card, _factoryManager, false, Entity.Spatial.Flipped, true, previousCells));
			}
        }

		protected override void CancelInternal()
		{
			DragPlacementStart = null;
			// Terrain previews are reset to their remembered ids before the base cancel runs.
			if (this._oldTerrainValues.Count > 0) {
				foreach (var k in this._oldTerrainValues.Keys) {
					this._pathManager.ResetTerrainPreview(new [] {k}, this._oldTerrainValues[k]);
				}
			}

			base.CancelInternal ();

			if (_startEntity != null) {
				EntityManager.RemoveEntity (_startEntity);
			}
		}

		/// <summary>
		/// Sets CanPlace as well. Invalid cells, or multi mode, allow only Cancel. Otherwise
		/// MassPlacement is added while more than one card remains and drag placement has not
		/// locked.
		/// </summary>
		protected override void ShowPlacementButtons(bool invalid) {
			var bus = ServiceLocator.Instance.GetService<IMessageBus>();
			var userLevel = ServiceLocator.Instance.GetService<IUserLevelProvider>();

			this.CanPlace = !invalid;

			if (invalid) {
				bus.Publish<SetPlacementButtonActiveMessage>(new SetPlacementButtonActiveMessage(this, PlacementButtonTypes.Cancel, null));
			} else {
				bus.Publish<SetPlacementButtonActiveMessage>(new SetPlacementButtonActiveMessage(this, MultiStart != null ? 
					PlacementButtonTypes.Cancel : (this._card.Count > 1 && !_moveLock ? PlacementButtonTypes.Cancel | PlacementButtonTypes.MassPlacement : PlacementButtonTypes.Cancel), null));
			}
		}

		/// <summary>
		/// Each call first undoes every previewed cell and forgets it, then builds the preview
		/// again. This keeps stale cropland from lingering after a move.
		/// </summary>
		protected override void UpdateTerrainPreview()
		{
			if (_oldTerrainValues.Count > 0)
			{
				foreach (var k in _oldTerrainValues.Keys)
				{
					_pathManager.ResetTerrainPreview(new[] { k }, _oldTerrainValues[k]);
				}
			}

			_oldTerrainValues.Clear();

			if (MultiStart == null && DragPlacementStart == null)
			{
				if (!this._settingsManager.Settings.NoAutoAcre)
				{
					IEnumerable<Cell> cells = this.GetTerrainCellSet();

					foreach (Cell c in cells)
					{
						int terrain = this._pathManager.GetTerrainId(c);
						// In single mode, only cells whose terrain is 0, NONE or CROPLAND get the
						// cropland preview; other terrain is left as it is.
						switch (terrain) {
						case 0:
						case PathManager.TERRAIN_TYPE_NONE:
						case PathManager.TERRAIN_TYPE_CROPLAND:
							_oldTerrainValues.Add(c, terrain);
							break;
						default:
							break;
						}
					}

					_pathManager.SetTerrainPreview(_oldTerrainValues.Keys, PathManager.TERRAIN_TYPE_CROPLAND);
				}

			} else {
                foreach (Cell c in _allValidCells) {
					if (c.X % 2 != 0 || c.Y % 2 != 0) {
						continue;
					}

					if (this._settingsManager.Settings.NoAutoAcre == false)
					{
						int terrain = this._pathManager.GetTerrainId(c);
						switch (terrain)
						{
							// In batch modes, only terrain ids 0, 99 and 1 pass, and every other
							// id skips the cell. A cell's original id is recorded only the first
							// time it is seen.
							case 0:
							case 99:
							case 1:
								break;

							default:
								continue;
						}

						if (!_oldTerrainValues.ContainsKey(c)) {
							_oldTerrainValues.Add(c, terrain);
						}

						this._pathManager.SetTerrainPreview(new [] { c }, PathManager.TERRAIN_TYPE_CROPLAND);
					}
				}
			}
		}

		/// <summary>
		/// Snaps the target by the placement step, then clamps it so the footprint stays inside the
		/// park rectangle that starts at cell_x and cell_y.
		/// </summary>
		private Cell AdjustedPosition(Cell moveTarget) {
			int parkStartX = this._parkManager.ParkData.cell_x;
			int parkStartY = this._parkManager.ParkData.cell_y;
			int parkWidth = this._parkManager.ParkData.cell_width + parkStartX;
			int parkHeight = this._parkManager.ParkData.cell_height + parkStartY;

			// With a step of 2, a target at (7,5) has remainders (1,1) and is shifted by them.
			int remX = moveTarget.X % this._placementSteps;
			int remY = moveTarget.Y % this._placementSteps;

			moveTarget = moveTarget.Translated (remX, remY);

			Cell topLeft = Cell.GetCell (Entity.Spatial.OccupiedCells.Bounds.X, Entity.Spatial.OccupiedCells.Bounds.Y);
      		Cell local = Entity.Spatial.ToLocal (topLeft);

			int posX = moveTarget.X + local.X;
			int posY = moveTarget.Y + local.Y;

			//If the width is bigger than the specified entityManager park cell width, snap to grid
			int finalX = moveTarget.X + Entity.Spatial.OccupiedCells.Bounds.Width + local.X < parkWidth ? moveTarget.X : parkWidth - Entity.Spatial.OccupiedCells.Bounds.Width - local.X;
			int finalY = moveTarget.Y + Entity.Spatial.OccupiedCells.Bounds.Height + local.Y < parkHeight ? moveTarget.Y : parkHeight - Entity.Spatial.OccupiedCells.Bounds.Height - local.Y;

			//Snap on edge if outside of bounds
			finalX = (finalX + local.X) >= parkStartX ? finalX : parkStartX - local.X;
			finalY = (finalY + local.Y) >= parkStartY ? finalY : parkStartY - local.Y;

			return Cell.GetCell (finalX, finalY);
		}

		/// <summary>
		/// In multi mode, the lists are rebuilt from scratch on every move. In drag mode, they only
		/// grow.
		/// </summary>
		protected override void MoveTo(Cell moveTarget)
		{
			if (MultiStart != null) {
				_allInvalidCells.Clear();
				_allValidCells.Clear();

				moveTarget = this.AdjustedPosition(moveTarget);

				// Each position uses one card. With 3 cards, a start of (0,0) and a target of
				// (4,2), the loop visits (0,0), (0,2) and (2,0), then stops.
				int drops = this._card.Count;
				int cellsToCheck = 0;

				bool increaseX = MultiStart.X <= moveTarget.X;
				bool increaseY = MultiStart.Y <= moveTarget.Y;

				// The step sign follows the direction from the start, so dragging left or up also
				// works.
				for (int x = MultiStart.X; increaseX ? x <= moveTarget.X : x >= moveTarget.X; x += (increaseX ? 2 : -2))
				{
					if (drops == 0) {
						break;
					}

					for (int y = MultiStart.Y; increaseY ? y <= moveTarget.Y : y >= moveTarget.Y; y += (increaseY ? 2 : -2))
					{
						if (drops == 0) {
							break;
						}

						var invalidCellsAtPos = this.GetInvalidCells(Cell.GetCell(x, y));

						if (invalidCellsAtPos.Count() > 0)
						{
							// If any cell at a position is blocked, the whole translated footprint
							// is marked invalid, not just the blocked cells.
							invalidCellsAtPos = this._entity.Spatial.OccupiedCells.Translated((x - _entity.Spatial.Cell.X), (y - _entity.Spatial.Cell.Y));
							_allInvalidCells.AddRange(invalidCellsAtPos);
						} else {

							_allValidCells.AddRange(this._entity.Spatial.OccupiedCells.Translated((x - _entity.Spatial.Cell.X), (y - _entity.Spatial.Cell.Y)));
						}

						cellsToCheck++;
						drops--;
					}
				}
			} else if (DragPlacementStart != null) {
				this.UpdateCellLists (moveTarget);

				// Skips the base move, so the preview stays put once every card is placed or when
				// only one card exists.
				if (_moveLock || this._card.Count < 2) {
					return;
				}
			}

			//Hide and reshow button menu
			_bus.Publish(new DragPlacementLoadEndedMessage(ParkInputComponent.Instance, this));
			ParkInputComponent.Instance.RestartActivation ();

			base.MoveTo(moveTarget);

			// Locks further drag moves once the placed plants, counted as four cells each, reach
			// the card count.
			if (_placementCells.Count / 4 >= this._card.Count) {
				_moveLock = true;
			}
		}

		/// <summary>
		/// Adds one footprint at the snapped target, unless it repeats the start, repeats an
		/// already placed top-left cell, or all cards are used. It then shows the remaining count.
		/// </summary>
		private void UpdateCellLists(Cell moveTarget) {
			moveTarget = this.AdjustedPosition (moveTarget);
			var pivotOccupiedCells = this._entity.Spatial.OccupiedCells.Translated(moveTarget.X - this._entity.Spatial.Cell.X, moveTarget.Y - this._entity.Spatial.Cell.Y);

			//Restricts placement
			if (pivotOccupiedCells.Bounds.Equals(_startEntity.Spatial.OccupiedCells.Bounds)) {
			    return;
			}

            if (this._placementCells.Contains(Cell.GetCell(pivotOccupiedCells.Bounds.X, pivotOccupiedCells.Bounds.Y))) {
				return;
			}

			if (_placementCells.Count / 4 >= this._card.Count) {
				return;
			}


			if (this._excludeEntities == null) {
				this._excludeEntities = new [] { this._entity, this._startEntity };
			}

			// An empty result means the footprint is free.
			var blockedCells = pivotOccupiedCells.Where (each => this._entity.EntityManager.GetNonGroundEntitiesAt (each, false)
                .Except (this._excludeEntities).Any() || ServiceLocator.Instance.GetService <IInstanceManager>().Own.PathManager.IsBlocked (each));

			if (!blockedCells.Any ()) {
				this._allValidCells.AddRange (pivotOccupiedCells);
	            _placementCells.AddRange(pivotOccupiedCells);
				_placementCellSets.Push (_entity.Spatial.OccupiedCells.Clone ());
			}

			// This runs even when the footprint is blocked, so the drag start follows the pointer
			// either way.
			DragPlacementStart = moveTarget;
			_previousCell = this._entity.Spatial.Cell;

			// Remaining plants: with 5 cards and 12 placement cells, 5 - 3 = 2.
			int amount = this._card.Count - this._placementCells.Count / 4;
			_bus.Publish(new ShowScrollingMessageMessage(
					this,
                    amount + " " + Loca.Get(this._card.name + "_name"),
					Color.white,
                    Cell.GetCell(pivotOccupiedCells.Bounds.X, pivotOccupiedCells.Bounds.Y),
					new Vector2(),
					0.5f,
					0.8f
				)
			);

			if (amount == 0) {
				_bus.Publish(new ShowScrollingMessageMessage(
					this,
					Loca.Get("drag_placement_empty_text"),
					Color.white,
					Cell.GetCell(pivotOccupiedCells.Bounds.X, pivotOccupiedCells.Bounds.Y),
					new Vector2(),
					1.0f,
					1.5f
					)
				);
			}
		}

        /// <summary>
        /// In batch modes, the combined lists are published, and any invalid cell disables placing.
        /// </summary>
        protected override void RenewInvalidCells()
        {
            if (MultiStart == null && DragPlacementStart == null) {
				base.RenewInvalidCells ();
			} else {
                _bus.Publish<ShowInvalidCellsMessage>(new ShowInvalidCellsMessage(this, _allInvalidCells));
                _bus.Publish<ShowValidCellsMessage>(new ShowValidCellsMessage(this, _allValidCells));

				this.ShowPlacementButtons (_allInvalidCells.Count > 0);
			} 
        }

		/// <summary>
		/// Offsets the footprint by pos minus the entity's cell and keeps the untranslated cells
		/// whose shifted cell holds another non-ground entity or is blocked by the path manager.
		/// The result is evaluated lazily, on each enumeration.
		/// </summary>
		private IEnumerable<Cell> GetInvalidCells(Cell pos) {
			int x = pos.X - _entity.Spatial.Cell.X;
			int y = pos.Y - _entity.Spatial.Cell.Y;

			if (this._excludeEntities == null) {
				this._excludeEntities = new [] { this._entity, this._startEntity };
			}

			return this._entity.Spatial.OccupiedCells.Where(each => 
				_entity.EntityManager.GetNonGroundEntitiesAt(each.Translated(x, y), false).Except (this._excludeEntities).Any() || ServiceLocator.Instance.GetService <IInstanceManager>().Own.PathManager.IsBlocked (each.Translated (x, y)));
		}

		/// <summary>
		/// Serialized entries for the "cells" list, named cellX and cellY through Newtonsoft
		/// attributes.
		/// </summary>
		protected class PlantCell
		{
			[Newtonsoft.Json.JsonProperty("cellX")] 
			public int CellX { get; set; }
			[Newtonsoft.Json.JsonProperty("cellY")] 
			public int CellY { get; set; }
		}
	}
}
