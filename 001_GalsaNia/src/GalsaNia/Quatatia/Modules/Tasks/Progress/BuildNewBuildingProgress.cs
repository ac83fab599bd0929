using System.Linq;
using System.Collections.Generic;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Modules.Tasks.Progress
{
	/// <summary>
	/// Calculates progress for BUILD_NEW_BUILDING based on the number of unique building cards in the buildings
	/// of the given building type.
	/// </summary>
	public class BuildNewBuildingProgress : ITaskProgress
	{
		protected IEntityManager _entityManager;
		BuildingType _buildingType;
		
		public BuildNewBuildingProgress(IEntityManager entityManager, BuildingType buildingType)
		{
			_entityManager = entityManager;
			_buildingType = buildingType;
		}

		public float CalcProgress ()
		{
			List<int> buildingCardIds = new List<int>();

			var buildings = _entityManager.GetEntitiesOfType(GameEntityTypeZoo.BUILDINGS);

			foreach(GameEntity building in buildings)
			{
				BuildingDataProvider data = building.GetModule<BuildingDataProvider>();
				
				// Buildings without data or of another building type are ignored.
				if(data != null  &&  _buildingType == data.BuildingType  &&  ! buildingCardIds.Contains(data.CardId))
				{
					buildingCardIds.Add(data.CardId);
				}

			}
			
			return buildingCardIds.Count;
		}
	}
}
