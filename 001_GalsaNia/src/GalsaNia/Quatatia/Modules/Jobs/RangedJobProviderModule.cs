/*
 * Registers the provider on path-network nodes next to the entity instead of on the cells it
 * occupies. For each bordering cell that is not a node, it walks outward up to _spotRange cells in
 * that border's direction and registers at the first node it finds. The path network is fetched
 * lazily from the instance that holds the owner.
 */
using GalsaNia.Core.Game;
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Modules.Jobs
{
	public class RangedJobProviderModule : JobProviderModule
	{
		/// <summary>
		/// The new keyword hides the base counter, so this one counts only ranged modules; the base
		/// constructor still increments its own counter.
		/// </summary>
		public new static int InstanceCount = 0;
		
		readonly int _spotRange;


		PathNetwork _pathNetwork;
		IInstanceManager _instanceManager;
		CellSet _borderCells;
		
		public RangedJobProviderModule(IInstanceManager instanceManager, IJobProviderRegistry registry, CellSet localSpotCells, int spotRange, IJobProvider provider) : base(registry,localSpotCells,provider)
		{
			_spotRange = spotRange;
			_instanceManager = instanceManager;
			InstanceCount++;
		}	
		
		~RangedJobProviderModule()
		{
			InstanceCount--;
		}

		protected override IEnumerable<Cell> getCellsToRegister()
		{
			// Reads Owner directly, so Owner must be set before ReRegister reaches this method.
			_borderCells =  Owner.Spatial.OccupiedCells.GetBorderingCells();
			return _borderCells;
		}
		
		protected override bool RegisterAt(Cell cell)
		{
			if(_pathNetwork == null) {
				var instance = _instanceManager.GetInstanceByGameEntity(Owner);
				if (instance != null)
					_pathNetwork = instance.PathNetwork;
			}
			// While no path network is found, this returns false and registers nothing; a later
			// ReRegister tries again.
			if (_pathNetwork == null) return false;
			
			var ret = TryToRegisterAt(cell);
			
			if(!ret) {
				var nextDirection = Owner.Spatial.OccupiedCells.GetNextCellInBorderDirection(cell);
				
				if(nextDirection != null)
				{
					var xDir = nextDirection.X;
					var yDir = nextDirection.Y;
					
					//First Cell does not have to be checked... it has already been checked above... //
					for(int i = 1; i <= _spotRange; ++i)
					{
						// For example, cell (4,7) with direction (1,0) and range 2 checks (5,7)
						// and then (6,7).
						var checkCell = Cell.GetCell(cell.X + xDir * i, cell.Y + yDir * i);
						ret = TryToRegisterAt(checkCell);
						if(ret) break;
					}
					
				}
			}
			return ret;
		}

		bool TryToRegisterAt(Cell cell)
		{
			if(_pathNetwork.IsNode(cell)) {
				// The base call records the cell in _registeredCells, so Deregister removes it
				// later.
				return base.RegisterAt(cell);	
			}
			return false;
		}
	}
}
