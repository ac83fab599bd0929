/*
 * Registers an entity's job provider in a shared registry at every cell the entity covers. The
 * Owner setter, the spatial callbacks and the entity-manager callback all call ReRegister while
 * the owner is placed. ReRegister takes the cells from the owner's occupied cells, undoes the
 * earlier registrations and registers afresh. _registeredCells records what must later be undone.
 * InstanceCount counts constructed instances that have not yet been finalized.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using Cell = GalsaNia.Core.Game.Cell;


namespace GalsaNia.Quatatia.Modules.Jobs
{
	public class JobProviderModule : IGameEntityModule, ISpatialStateListener, IGameEntityManagerListener
	{
		public static int InstanceCount = 0;

		List<Cell> _registeredCells = new List<Cell>();
		IJobProviderRegistry _registry;
		CellSet _cellSet;
		GameEntity _owner;
		IJobProvider _jobProvider;

		public JobProviderModule(IJobProviderRegistry registry, CellSet localSpotCells, IJobProvider provider)
		{
			_registry = registry;
			_cellSet = localSpotCells;
			_jobProvider = provider;
			++InstanceCount;
		}

		public GameEntity Owner {
			get {
				return _owner;
			}
			set {
				_owner = value;
				// An owner that is null or not placed empties the cell set and removes every
				// registration.
				if(_owner != null && _owner.CurrentState == GameEntityState.Placed)
					ReRegister();
				else {
					_cellSet = new CellSet(0, 0, 0, 0);
					Deregister();
				}
			}
		}
		
		~JobProviderModule()
		{
			--InstanceCount;
		}
		
		protected virtual IEnumerable<Cell> getCellsToRegister()
		{
			// ReRegister clears _registeredCells before this runs, so Except here only drops
			// duplicate cells from _cellSet.
			return _cellSet.Except(_registeredCells);
		}
		
		public void ReRegister()
		{
			if (_owner != null)
				_cellSet = _owner.Spatial.OccupiedCells;
			
			// Must run before getCellsToRegister. Otherwise Except would filter against stale
			// entries, and the provider would stay registered at cells the entity has left.
			Deregister();
			
			var cellsToRegister = getCellsToRegister();
			
			foreach(var cell in cellsToRegister) {
				RegisterAt(cell);
			}
		}

		protected virtual bool RegisterAt(Cell cell)
		{
			_registeredCells.Add(cell);
			_registry.RegisterJobProviderAt(_jobProvider, cell);
			return true;
		}
		
		/// <summary>
		/// Does not touch _registeredCells; Deregister clears that whole list after the loop.
		/// </summary>
		protected virtual bool DeregisterFrom(Cell cell)
		{
			_registry.DeregisterJobProviderFrom(_jobProvider, cell);
			return true;
		}
		
		void Deregister()
		{
			if(_registeredCells != null && _registeredCells.Count > 0) {
				// Distinct stops the registry from receiving repeated removals for a cell that was
				// recorded twice.
				foreach(var cell in _registeredCells.Distinct()) {
					DeregisterFrom(cell);
				}
				_registeredCells.Clear();
			}
		}

		#region ISpatialStateListener implementation
		
		public void OnSpatialFlipped(IEnumerable<Cell> oldOccupiedCells)
		{
			// Moves, flips and deformations while the owner is not placed leave the existing
			// registrations untouched.
			if (Owner.CurrentState == GameEntityState.Placed)
				ReRegister();
		}
		public void OnSpatialMoved(Cell old, Cell @new, IEnumerable<Cell> oldOccupiedCells)
		{
			if (Owner.CurrentState == GameEntityState.Placed)
				ReRegister();
		}
		
		public void OnDeformed(IEnumerable<Cell> oldOccupiedCells)
		{
			if (Owner.CurrentState == GameEntityState.Placed)
				ReRegister();
		}
		#endregion

        public void OnNewEntityManager(IEntityManager oldValue)
        {
            if (_owner != null && _owner.CurrentState == GameEntityState.Placed)
                ReRegister();
            else
                Deregister();
        }
    }
}
