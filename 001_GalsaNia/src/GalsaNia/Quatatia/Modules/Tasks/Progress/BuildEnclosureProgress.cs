/*
 * Counts enclosure entities whose EnclosureTypes bitmask shares at least one bit with the
 * requested mask, and returns that count as progress.
 */
using System;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Modules.Tasks.Progress
{
	/// <summary>
	/// Calculates progress for BUILD_ENCLOSURE based on the number of enclosures we have of the specified enclosure types.
	/// </summary>
	public class BuildEnclosureProgress : ITaskProgress
	{
		protected IEntityManager _entityManager;
		protected int _enclosureTypes;

		public BuildEnclosureProgress(IEntityManager entityManager, int enclosureTypes)
		{
			_entityManager = entityManager;
			_enclosureTypes = enclosureTypes;
		}

		public float CalcProgress ()
		{
			int progress = 0;

			var enclosures = _entityManager.GetEntitiesOfType(GameEntityTypeZoo.ENCLOSURES);

			foreach (GameEntity enclosure in enclosures)
			{
				EnclosureDataProvider enclosureData = enclosure.GetModule<EnclosureDataProvider> ();

				// Example: a mask of 3 and an enclosure type of 2 give 2, which counts, while a
				// type of 4 gives 0 and is skipped; entities without the data module are not
				// counted.
				if (enclosureData != null && (enclosureData.EnclosureTypes & _enclosureTypes) > 0)
				{
					progress++;
				}
			}
			
			return progress;
		}
	}
}
