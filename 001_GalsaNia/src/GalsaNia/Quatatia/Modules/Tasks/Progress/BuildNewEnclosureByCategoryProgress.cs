/*
 * Counts distinct enclosure card ids among enclosures whose EnclosureTypes bitmask shares at least
 * one bit with the requested mask. Several enclosures built from the same card count as one.
 */
using System.Linq;
using System.Collections.Generic;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Modules.Tasks.Progress
{
	/// <summary>
	/// Calculates progress for BUILD_ENCLOSURE based on the number of enclosures we have of the specified enclosure types.
	/// </summary>
	public class BuildNewEnclosureByCategoryProgress : ITaskProgress
	{
		protected IEntityManager _entityManager;
		protected int _enclosureTypes;
		
		public BuildNewEnclosureByCategoryProgress(IEntityManager entityManager, int enclosureTypes)
		{
			_entityManager = entityManager;
			_enclosureTypes = enclosureTypes;
		}

		public float CalcProgress ()
		{
			List<int> enclosureCardIds = new List<int>();

			var enclosures = _entityManager.GetEntitiesOfType(GameEntityTypeZoo.ENCLOSURES);

			foreach(GameEntity enclosure in enclosures)
			{
				EnclosureDataProvider enclosureData = enclosure.GetModule<EnclosureDataProvider>();

				// Example: with a mask of 1, matching enclosures with card ids 3, 3 and 5 give
				// progress 2, and an enclosure whose type AND the mask is 0 is ignored.
				if(enclosureData != null && (enclosureData.EnclosureTypes & _enclosureTypes) > 0 && ! enclosureCardIds.Contains(enclosureData.CardId))
				{
					enclosureCardIds.Add(enclosureData.CardId);
				}
			}
			
			return enclosureCardIds.Count;
		}
	}
}
