/*
 * Keeps the park's path and terrain layout as two integer grids and turns them into ground
 * entities. Server data uses coarser cells: HandleCompletePark writes each entry into a 2x2 block
 * of grid cells offset by the park origin, and the commit methods send coordinates halved back to
 * server cells. Preview methods edit the grids and rebuild ground in PREVIEW state without path
 * modules, reset methods rebuild it as normal ground, and commits queue setPath or setTerrain
 * batch actions. A copy of the terrain grid, taken after loading or resizing, lets RollbackTerrain
 * restore a cell. Templates must be set before ground is built, since ReCreateGround searches
 * them.
 */
using GalsaNia.Core.Game.Entities.Modules;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game;
using GalsaNia.Core.Utils;
using System.Collections;
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Quatatia.Input.Scripts;
using System;
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Quatatia.Park.EntityModules;
namespace GalsaNia.Quatatia.Park
{
	public class PathManager : IPathManager
	{
		public const int TERRAIN_TYPE_CROPLAND = 1;
		/// <summary>
		/// Sent to the server as the prototype id for a cell whose terrain grid value is 0, and
		/// reported as 0 by GetTerrainId.
		/// </summary>
		public const int TERRAIN_TYPE_NONE = 99;
		/// <summary>
		/// Sent to the server in place of a 0 path id; ReCreateGround gives blocks holding it no
		/// path modules.
		/// </summary>
		public const int PATH_TYPE_NONE = 98;
		public const int BorderSize = 10;
		public const int EntranceBorder = 5;
		/// <summary>
		/// Path template ids per grid cell, indexed [x - _parkDatacell_x, y - _parkDatacell_y]; 0
		/// means no path.
		/// </summary>
		protected int[,] _pathIds;
		[Flags]
		private enum BorderEdge
		{
			Left = 1,
			Right = 2,
			Top = 4,
			Bottom = 8
		}

		private IEntityManager _entityManager;
		private List<VOAttachementTemplate> _attachmentTemplates;
		private ExecutionBatchManager _executionBatchManager;
		/// <summary>
		/// Park origin and size in grid cells; every grid lookup subtracts the origin, so these
		/// must change together with the arrays, as ResizePark does.
		/// </summary>
		private int _parkDatacell_x;
		private int _parkDatacell_y;
		private int _parkDatacell_width;
		private int _parkDatacell_height;
		/// <summary>
		/// Terrain template ids per grid cell, indexed like _pathIds; preview methods write into it
		/// directly.
		/// </summary>
		private int[,] _terrainIds;
		private PathNetwork _pathNetwork;
		private IGameEntityFactory _factory;
		/// <summary>
		/// Terrain grid as last confirmed by the server; RollbackTerrain copies from it and
		/// ServerCommitTerrain updates single cells.
		/// </summary>
		private int[,] _serverCommittedTerrain;

		public PathManager (IEntityManager entityManager, IGameEntityFactory factory, ExecutionBatchManager executionBatchManager, PathNetwork pathNetwork)
		{
			_entityManager = entityManager;
			_pathNetwork = pathNetwork;
			_factory = factory;
			_executionBatchManager = executionBatchManager;
		}

		/// <summary>
		/// With the list cleared, the next SetTemplates call takes its input as a fresh copy.
		/// </summary>
		public void DeInitialize ()
		{
			_attachmentTemplates = null;
		}

		public IEnumerable<VOAttachementTemplate> GetTemplates ()
		{
			return _attachmentTemplates;
		}

		public void SetTemplates (IEnumerable<VOAttachementTemplate> attachmentTemplates)
		{
			// The first non-empty set is copied into a new list; later sets are merged into it by
			// UpdateOrExtendTemplates.
			if (_attachmentTemplates == null || _attachmentTemplates.Count == 0) {
				_attachmentTemplates = attachmentTemplates.ToList ();
			} else {
				VOAttachementTemplate.UpdateOrExtendTemplates (_attachmentTemplates, attachmentTemplates);
			}
		}

		/// <summary>
		/// As an iterator, none of this body runs until the caller first advances it, and all grid
		/// and ground work happens on that first step; the two null yields only delay completion by
		/// two more steps.
		/// </summary>
		public IEnumerator HandleCompletePark (VOSortedPaths paths, VOSortedTerrains terrains, int cell_x, int cell_y, int cell_width, int cell_height)
		{
			SetNewParkData (cell_x, cell_y, cell_width, cell_height);

			// Both grids are rebuilt from scratch, so cells missing from paths or terrains end up
			// as 0.
			_pathIds = new int[_parkDatacell_width, _parkDatacell_height];
			_terrainIds = new int[_parkDatacell_width, _parkDatacell_height];

			foreach (int x in paths.Keys) {
				foreach (int y in paths[x].Keys) {
					VOPathEntry entry = paths [x] [y];
					// Each server entry fills a 2x2 block: with origin x 10, server x 7 fills grid
					// columns 4 and 5 (7*2-10 and the next).
					_pathIds [x * 2 - _parkDatacell_x, y * 2 - _parkDatacell_y] = entry.prototype_id;
					_pathIds [x * 2 - _parkDatacell_x + 1, y * 2 - _parkDatacell_y] = entry.prototype_id;
					_pathIds [x * 2 - _parkDatacell_x + 1, y * 2 - _parkDatacell_y + 1] = entry.prototype_id;
					_pathIds [x * 2 - _parkDatacell_x, y * 2 - _parkDatacell_y + 1] = entry.prototype_id;
				}
			}

			foreach (int x in terrains.Keys) {
				foreach (int y in terrains[x].Keys) {
					VOTerrainEntry entry = terrains [x] [y];
					_terrainIds [x * 2 - _parkDatacell_x, y * 2 - _parkDatacell_y] = entry.prototype_id;
					_terrainIds [x * 2 - _parkDatacell_x + 1, y * 2 - _parkDatacell_y] = entry.prototype_id;
					_terrainIds [x * 2 - _parkDatacell_x + 1, y * 2 - _parkDatacell_y + 1] = entry.prototype_id;
					_terrainIds [x * 2 - _parkDatacell_x, y * 2 - _parkDatacell_y + 1] = entry.prototype_id;
				}
			}

			// Loaded terrain counts as server-confirmed, so rollback starts from this state.
			SetCompleteTerrainServerCommitted ();
			ReCreateGround (_parkDatacell_x, _parkDatacell_y, _parkDatacell_width, _parkDatacell_height);

			yield return null;
			yield return null;
		}

		/// <summary>
		/// x and y are grid indices, not world cells.
		/// </summary>
		public void ServerCommitTerrain (int terrainId, int x, int y)
		{
			_serverCommittedTerrain [x, y] = terrainId;
		}

		/// <summary>
		/// x and y are grid indices; ground is rebuilt only when the world cell (index plus origin)
		/// is even on both axes, the corner that owns a 2x2 ground entity.
		/// </summary>
		public void RollbackTerrain (int x, int y)
		{
			_terrainIds [x, y] = _serverCommittedTerrain [x, y];
			if ((x + _parkDatacell_x) % 2 == 0 && (y + _parkDatacell_y) % 2 == 0) {
				ReCreateGround (x + _parkDatacell_x, y + _parkDatacell_y, 1, 1, true);
			}
		}

		public void SetCompleteTerrainServerCommitted ()
		{
			_serverCommittedTerrain = new int[_terrainIds.GetLength (0), _terrainIds.GetLength (1)];

			for (int x = 0; x < _terrainIds.GetLength (0); ++x) {
				for (int y = 0; y < _terrainIds.GetLength (1); ++y) {
					_serverCommittedTerrain [x, y] = _terrainIds [x, y];
				}
			}
		}

		private void SetNewParkData (int cell_x, int cell_y, int cell_width, int cell_height)
		{
			_parkDatacell_x = cell_x;
			_parkDatacell_y = cell_y;
			_parkDatacell_width = cell_width;
			_parkDatacell_height = cell_height;
		}

		/// <summary>
		/// Grows the grids to the new bounds along one axis, keeps existing data and builds ground
		/// only for the added strip. A width change takes precedence, so a height change in the
		/// same call is not handled.
		/// </summary>
		public void ResizePark (int cell_x, int cell_y, int cell_width, int cell_height)
		{
			Logger.Log ("Resize");

			// Copies are kept because the fields are replaced by empty arrays of the new size
			// before merging.
			int[,] pathIdsBackup = (int[,])_pathIds.Clone ();
			_pathIds = new int[cell_width, cell_height];
			int widthDelta = cell_width - _parkDatacell_width;
			int heightDelta = cell_height - _parkDatacell_height;

			int[,] terrainIdsBackup = (int[,])_terrainIds.Clone ();
			_terrainIds = new int[cell_width, cell_height];

			if (widthDelta != 0) {
				// Growing left shifts old data right by widthDelta: old origin 10, width 20 and
				// new origin 0, width 30 give delta 10, old column 0 lands at index 10, and ground
				// is built for world columns 0 to 9.
				if (cell_x < _parkDatacell_x) {
					MergeArrayInto (pathIdsBackup, _pathIds, widthDelta, 0);
					MergeArrayInto (terrainIdsBackup, _terrainIds, widthDelta, 0);
					int oldCell_x = cell_x;
					SetNewParkData (cell_x, cell_y, cell_width, cell_height);
					// ReCreateGround must run after SetNewParkData because it indexes the grids
					// with the new origin.
					ReCreateGround (oldCell_x, cell_y, widthDelta, cell_height, true);
				} else {
					MergeArrayInto (pathIdsBackup, _pathIds, 0, 0);
					MergeArrayInto (terrainIdsBackup, _terrainIds, 0, 0);
					// Growing right keeps old data at index 0; the new strip starts at the old
					// end, e.g. origin 10 and width 20 give world column 30.
					int oldEndIndexX = _parkDatacell_x + _parkDatacell_width;
					SetNewParkData (cell_x, cell_y, cell_width, cell_height);
					ReCreateGround (oldEndIndexX, cell_y, widthDelta, cell_height, true);
				}
			} else if (heightDelta != 0) {
				// Same handling as the width case, along y.
				if (cell_y < _parkDatacell_y) {
					MergeArrayInto (pathIdsBackup, _pathIds, 0, heightDelta);
					MergeArrayInto (terrainIdsBackup, _terrainIds, 0, heightDelta);
					SetNewParkData (cell_x, cell_y, cell_width, cell_height);
					ReCreateGround (cell_x, cell_y, cell_width, heightDelta, true);
				} else {
					MergeArrayInto (pathIdsBackup, _pathIds, 0, 0);
					MergeArrayInto (terrainIdsBackup, _terrainIds, 0, 0);
					int oldEndIndexY = _parkDatacell_y + _parkDatacell_height;
					SetNewParkData (cell_x, cell_y, cell_width, cell_height);
					ReCreateGround (cell_x, oldEndIndexY, cell_width, heightDelta, true);
				}
			}
			// The enlarged terrain grid becomes the confirmed state, replacing earlier per-cell
			// commits.
			SetCompleteTerrainServerCommitted ();
		}

		/// <summary>
		/// Replaces ground entities for every 2x2 block whose corner lies in the world-cell
		/// rectangle, stepping by 2 from oX and oY, so the origin should be even. Path ids win over
		/// terrain ids, and a cell with neither gets grounds.base. createPathModules adds path
		/// modules for real paths; preview creates entities in PREVIEW state.
		/// </summary>
		private void ReCreateGround (int oX, int oY, int width, int height, bool createPathModules = true, bool preview = false)
		{
			int endX = width + oX;
			int endY = height + oY;
			List<GameEntity> parkStaticsEntities = new List<GameEntity> ();
			List<GameEntity> destroyEntities = new List<GameEntity> ();
			for (int x = oX; x < endX; x += 2) {
				for (int y = oY; y < endY; y += 2) {
					// The existing ground entity at the block corner is collected and removed
					// before its replacement is created.
					GameEntity entity = _entityManager.GetGroundEntity(Cell.GetCell(x,  y));
					if (entity != null) {
						destroyEntities.Add (entity);
					}
					_entityManager.RemoveEntities (destroyEntities);

					// A null grid counts as 0 for every cell.
					int prototype_id = _pathIds == null ? 0 : _pathIds [x - _parkDatacell_x, y - _parkDatacell_y];
					int tempPrototype_id = prototype_id;
					// Any path id other than 0 and PATH_TYPE_NONE gets an unblock cost of -100,
					// which later marks the block as a path.
					int unblockCost = tempPrototype_id != 0 && tempPrototype_id != PATH_TYPE_NONE ? -100 : 0;

					string part = "grounds.";

					// Terrain is consulted only when no path is set, and switches the prototype
					// prefix to terrains.
					if (tempPrototype_id == 0) {
						tempPrototype_id = _terrainIds == null ? 0 : _terrainIds [x - _parkDatacell_x, y - _parkDatacell_y];

						if (tempPrototype_id != 0) {
							part = "terrains.";
						}
					}

					VOAttachementTemplate attachementTemplate = GetAttachementTemplate (tempPrototype_id);
					// A terrain template yields terrains. followed by its ground_type; id 0 yields
					// grounds.base. Any id above 0 needs a matching template.
					string prototypeName = tempPrototype_id > 0 ? part + attachementTemplate.ground_type : "grounds.base";
					GameEntity groundEntity = _factory.CreateEntity (prototypeName);

					groundEntity.AddModule (new GroundModule () { 
						MaterialName = prototypeName, 
						TransitionMaterialName = GetTransitionMaterialName (attachementTemplate)
					});

					groundEntity.Renderer.Layer = "Ground";

					// Each entity covers a 2x2 cell set anchored at the block corner.
					groundEntity.Spatial.Init ((float)x, (float)y, new CellSet (0, 0, 2, 2));
					// Path modules are only added when createPathModules is set, so a preview
					// leaves the path network untouched.
					if (createPathModules && (unblockCost == -100 || (prototype_id > 0 && prototype_id != PATH_TYPE_NONE))) {
						// The unblocker receives the -100 cost and the shared path network.
						groundEntity.AddModule (new PathModule ());
						if (unblockCost != 0) {
							groundEntity.AddModule (new PathUnblockerModule (_pathNetwork, unblockCost));
						}
					}

					// Preview ground is marked PREVIEW; all other ground starts IDLE.
					groundEntity.CurrentState = preview == true ? GameEntityState.PREVIEW : GameEntityState.IDLE;
					parkStaticsEntities.Add (groundEntity);
				}
			}

			// All replacements are added in one call on the Ground layer.
			_entityManager.AddEntities (parkStaticsEntities.Where ((GameEntity each) => {
				return each != null;
			}), "Ground");
		}

		/// <summary>
		/// Maps a template's ground_type to the transition material drawn at its edges; a null
		/// template gets transitions.transition1 and unknown types get the cropland transition.
		/// </summary>
		private string GetTransitionMaterialName (VOAttachementTemplate attachementTemplate)
		{
			if (attachementTemplate == null) {
				return "transitions.transition1";
			}
			switch (attachementTemplate.ground_type) {
			case "terrain_cropland_default":
				return "transitions.transitions_cropland";
			case "terrain_flowery_meadow_default":
				// Flowery meadow has no transition material.
				return string.Empty;
			case "ground_path_stone":
				return "transitions.transition_stone_path";
			case "ground_path_clay":
				return "transitions.transition_clay_path";
			case "ground_path_gravel":
				return "transitions.transition_gravel";				
			case "ground_path_sand":
				return "transitions.transition_sand_path";
			case "ground_path_tiles":
				return "transitions.transition_gravel";				
			case "ground_path_planks":
				return "transitions.transition_gravel";				
			case "ground_path_snow":
				return "transitions.transition_kerb5";				
			default:
				return "transitions.transitions_cropland";
			}
		}

		/// <summary>
		/// True for entities at cell Y 95 or above that carry a GroundModule.
		/// </summary>
		private bool IsStreet (GameEntity entity)
		{
			return entity.Spatial.Cell.Y >= 95 && entity.HasModule<GroundModule> ();
		}

		/// <summary>
		/// Writes the card's path id back into the grid and rebuilds changed blocks as normal,
		/// path-enabled ground. cardId 0, or a template whose ground_type ends in none, clears the
		/// path. A non-zero cardId without a matching template makes First throw, and cells are not
		/// bounds-checked.
		/// </summary>
		public void ResetPathPreview (IEnumerable<Cell> cells, int cardId)
		{
			int prototypeId;
			if (cardId == 0) {
				prototypeId = 0;
			} else {
				VOAttachementTemplate tmpl = _attachmentTemplates.First ((VOAttachementTemplate each) => {
					return each.card_id == cardId;
				});
				prototypeId = tmpl.id;
				if (tmpl.ground_type.EndsWith ("none")) {
					prototypeId = 0;
				}
			}
			// Cells already holding the id are skipped; only even-even cells trigger a rebuild,
			// since odd cells belong to the block of their even corner.
			foreach (Cell cell in cells) {
				int prototypeIdAtCell = _pathIds [cell.X - _parkDatacell_x, cell.Y - _parkDatacell_y];
				if (prototypeIdAtCell == prototypeId) {
					continue;
				}
				_pathIds [cell.X - _parkDatacell_x, cell.Y - _parkDatacell_y] = prototypeId;
				if (cell.X % 2 == 0 && cell.Y % 2 == 0) {
					ReCreateGround (cell.X, cell.Y, 1, 1);
				}
			}
		}

		/// <summary>
		/// Same card lookup and skipping as ResetPathPreview, but changed blocks are rebuilt in
		/// preview state.
		/// </summary>
		public void SetPathPreview (IEnumerable<Cell> cells, int cardId)
		{
			int prototypeId;
			if (cardId == 0) {
				prototypeId = 0;
			} else {
				VOAttachementTemplate tmpl = _attachmentTemplates.First ((VOAttachementTemplate each) => {
					return each.card_id == cardId;
				});
				prototypeId = tmpl.id;
				if (tmpl.ground_type.EndsWith ("none")) {
					prototypeId = 0;
				}
			}

			foreach (Cell cell in cells) {				
				int prototypeIdAtCell = _pathIds [cell.X - _parkDatacell_x, cell.Y - _parkDatacell_y];
				if (prototypeIdAtCell == prototypeId) {
					continue;
				}
				_pathIds [cell.X - _parkDatacell_x, cell.Y - _parkDatacell_y] = prototypeId;
				if (cell.X % 2 == 0 && cell.Y % 2 == 0) {
					ReCreateGround (cell.X, cell.Y, 1, 1, false, true);
				}
			}
		}

		/// <summary>
		/// Stores terrainType as given, without a template lookup, and rebuilds changed blocks as
		/// preview ground without path modules.
		/// </summary>
		public void SetTerrainPreview (IEnumerable<Cell> cells, int terrainType)
		{
			
			int len_0 = _terrainIds.GetLength (0);
			int len_1 = _terrainIds.GetLength (1);
			
			foreach (Cell cell in cells) {
				int x = cell.X - _parkDatacell_x;
				int y = cell.Y - _parkDatacell_y;
				// Out-of-range cells are logged and skipped instead of throwing.
				if (x >= len_0 || x < 0 || y < 0 || y >= len_1) {
					Logger.Log("PATHMANAGER: Wrong index while setting terrain preview for:" + x + "/" + y + " _terrainId Lengths:[" + len_0 + "," + len_1 + "]", LogLevel.WARN);
					continue;
				}
				int terrainTypeAtCell = _terrainIds [cell.X - _parkDatacell_x, cell.Y - _parkDatacell_y];
				if (terrainTypeAtCell == terrainType) {
					continue;
				}
				_terrainIds [cell.X - _parkDatacell_x, cell.Y - _parkDatacell_y] = terrainType;
				if (cell.X % 2 == 0 && cell.Y % 2 == 0) {
					ReCreateGround (cell.X, cell.Y, 1, 1, false, true);
				}
			}
		}

		/// <summary>
		/// Reverses a terrain preview by writing terrainType back and rebuilding changed blocks as
		/// normal ground with path modules.
		/// </summary>
		public void ResetTerrainPreview (IEnumerable<Cell> cells, int terrainType)
		{
			foreach (Cell cell in cells) {
				
				int x = cell.X - _parkDatacell_x;
				int y = cell.Y - _parkDatacell_y;
				// Like the preview setter, out-of-range cells are skipped, and the remaining cells
				// are still reset.
				if (x < 0 || x >= _terrainIds.GetLength (0) || y < 0 || y >= _terrainIds.GetLength (1)) {					
					Logger.Log ("[PathManager] Resetting out of bounds", LogLevel.WARN);
					continue;
				}
				
				int terrainTypeAtCell = _terrainIds [x, y];
				
				if (terrainTypeAtCell == terrainType) {
					continue;
				}

				_terrainIds [cell.X - _parkDatacell_x, cell.Y - _parkDatacell_y] = terrainType;
				if (cell.X % 2 == 0 && cell.Y % 2 == 0) {
					ReCreateGround (cell.X, cell.Y, 1, 1, true);
				}
			}
		}

		/// <summary>
		/// Queues one setPath action per even-even cell, sending whatever id the grid holds.
		/// Coordinates are halved back to server cells, e.g. world cell (24, 36) is sent as (12,
		/// 18), and 0 is sent as PATH_TYPE_NONE. The placement mode is the confirmation target, and
		/// the ground is rebuilt as normal.
		/// </summary>
		public void CommitPathNetworkChanges (IEnumerable<Cell> cells, IPlacementInputMode placement)
		{
			foreach (Cell cell in cells) {
				if (cell.X % 2 == 0 && cell.Y % 2 == 0) {
					int id = _pathIds [cell.X - _parkDatacell_x, cell.Y - _parkDatacell_y];
					var data = new Dictionary<string, object> () {
						{ "action", "setPath" },
						{ "prototype_id", id == 0 ? PATH_TYPE_NONE : id },
						{ "cell_x", cell.X / 2 },
						{ "cell_y", cell.Y / 2 }
					};
					_executionBatchManager.ImmediateBatch.AddBatchActionForEntity (null, -1, -1, data, placement);
					ReCreateGround (cell.X, cell.Y, 1, 1);
				}
			}
		}

        /// <summary>
        /// Like CommitPathNetworkChanges for terrain, with 0 sent as TERRAIN_TYPE_NONE, plus the
        /// free flag and flipped set to false.
        /// </summary>
        public void CommitTerrainChanges(IEnumerable<Cell> cells, IPlacementInputMode placement = null, bool free = false)
        {            
			foreach (Cell cell in cells) {
				if (cell.X % 2 == 0 && cell.Y % 2 == 0) {
					int id = _terrainIds [cell.X - _parkDatacell_x, cell.Y - _parkDatacell_y];
					var data = new Dictionary<string, object> () {
						{ "action", "setTerrain" },
						{ "prototype_id", id == 0 ? TERRAIN_TYPE_NONE : id },
						{ "cell_x", cell.X / 2 },
						{ "cell_y", cell.Y / 2 },
						{ "free", free },
						{ "flipped", false }
					};
					// Without a placement mode, a TerrainChange built from grid indices and this
					// manager serves as confirmation; those are the indices ServerCommitTerrain
					// and RollbackTerrain take.
					IServerDataChangeConfirm confirm = null;
					if (placement != null) {
						confirm = placement;
					} else {
						confirm = new Galsania.Quatatia.Modules.Paths.DataTransfer.TerrainChange (1, cell.X - _parkDatacell_x, cell.Y - _parkDatacell_y, this); 						
					}

					_executionBatchManager.ImmediateBatch.AddBatchActionForEntity (null, -1, -1, data, confirm);
					ReCreateGround (cell.X, cell.Y, 1, 1);
				}
			}
		}

		/// <summary>
		/// Returns the card id of the path template at a world cell, or 0 without a path; a
		/// non-zero id with no matching template makes First throw.
		/// </summary>
		public int GetPathCardId (Cell cell)
		{			

			int x = cell.X - _parkDatacell_x;
			int y =	cell.Y- _parkDatacell_y;

			// Cells outside the park return 0.
			if (x < 0 || y < 0 || x > _pathIds.GetUpperBound (0) || y > _pathIds.GetUpperBound (1))
			{			
				return 0;
			}
			int attachmentId = _pathIds [x, y];
			if (attachmentId == 0) {
				return 0;
			}
			VOAttachementTemplate template = _attachmentTemplates.First ((VOAttachementTemplate each) => {
				return each.id == attachmentId;
			});
			return template.card_id;
		}

        /// <summary>
        /// Returns the terrain id at a world cell; cells outside the grid and TERRAIN_TYPE_NONE are
        /// both reported as 0.
        /// </summary>
        public int GetTerrainId(Cell cell)
        {
			
			int x = cell.X - _parkDatacell_x;
			int y = cell.Y - _parkDatacell_y;

			if (x < 0 || y < 0)
			{
				return 0;
			}
			int terrainType = 0;
			
			if (x >= 0 && y >= 0 && x <= _terrainIds.GetUpperBound(0) && y <= _terrainIds.GetUpperBound(1)) {
				terrainType = _terrainIds [x, y];
			}
			return terrainType == TERRAIN_TYPE_NONE ? 0 : terrainType;
        }

		/// <summary>
		/// A missing template, or one whose id is TERRAIN_TYPE_NONE, gives 0.
		/// </summary>
		public int GetTerrainId (int cardId)
		{
			var terrain = _attachmentTemplates.FirstOrDefault ((VOAttachementTemplate a) => {
				return a.card_id == cardId;
			});

			return terrain != null && terrain.id != TERRAIN_TYPE_NONE ? terrain.id : 0;
		}

		/// <summary>
		/// True when the grid holds any non-zero path id at the cell, PATH_TYPE_NONE included;
		/// cells outside the park are not blocked.
		/// </summary>
		public bool IsBlocked(Cell cell){

			int clickedCellX = cell.X - _parkDatacell_x;
			int clickedCellY = cell.Y - _parkDatacell_y;

			if (clickedCellX < 0 || clickedCellY < 0 || clickedCellX > _pathIds.GetUpperBound(0) || clickedCellY > _pathIds.GetUpperBound(1))
			{			
				return false;
			}

			int attachmentId = _pathIds [clickedCellX, clickedCellY];
			if (attachmentId == 0) {	
				return false;
			}

			return true;

		}

		/// <summary>
		/// Linear search by id; returns null when nothing matches and needs the template list to be
		/// set.
		/// </summary>
		private VOAttachementTemplate GetAttachementTemplate (int id)
		{
			foreach (var attachementTemplate in _attachmentTemplates) {
				if (attachementTemplate.id == id) {
					return attachementTemplate;
				}
			}
			return null;
		}

		/// <summary>
		/// Copies all of source into target shifted by the offsets; target must be at least
		/// source's size plus the offset in each dimension.
		/// </summary>
		private void MergeArrayInto (int[,] source, int[,] target, int offsetX, int offsetY)
		{			
			int upper_x = source.GetUpperBound (0);
			int upper_y = source.GetUpperBound (1);

			for (int x = 0; x <= upper_x; x++) {
				for (int y = 0; y <= upper_y; y++) {
					target [x + offsetX, y + offsetY] = source [x, y];
				}
			}
		}
	}
}
