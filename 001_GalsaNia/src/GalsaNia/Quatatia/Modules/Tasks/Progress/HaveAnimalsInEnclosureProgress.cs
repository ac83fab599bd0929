/*
 * Progress is the largest number of animals held by any single enclosure whose animal type equals
 * the configured species string; counts are not summed across enclosures. With no matching
 * enclosure the result is 0.
 */
using System;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Park;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Tasks.Progress
{
	/// <summary>
	/// Calculates progress for HAVE_ANIMALS_IN_ENCLOSURE based on the actual number of.
	/// Whitelisted animals in an enclosure.
	/// </summary>
	public class HaveAnimalsInEnclosureProgress : ITaskProgress
	{
		private IEntityManager _entityManager;
		private string _speciesType;

		public HaveAnimalsInEnclosureProgress(IEntityManager entityManager, string speciesType)
		{
			_entityManager = entityManager;
			_speciesType = speciesType;
		}

		public float CalcProgress ()
		{
			int progress = 0;

			var enclosures = _entityManager.GetEntitiesOfType(GameEntityTypeZoo.ENCLOSURES);

			foreach (GameEntity enclosureEntity in enclosures)
			{
				var enclosure = enclosureEntity.GetModule<EnclosureContainerModule> ();
				// The comparison uses string Equals, so the match is exact and case-sensitive.
				if (enclosure != null && _speciesType.Equals(enclosure.GetAnimalType()))
				{
					int animalCount = 0;
					IEnumerable<GameEntity> containedEntities = enclosure.ContainedUnits;
					foreach (var enclosedEntity in containedEntities)
					{
						AnimalDataProvider animalDataProvider = enclosedEntity.GetModule<AnimalDataProvider>();
						// Contained units without an AnimalDataProvider are not counted as
						// animals.
						if (animalDataProvider != null)
						{
							animalCount++;
						}
					}
					// Example: two matching enclosures holding 2 and 5 animals give 5, not 7.
					progress = Math.Max(progress, animalCount);
				}
			}
			
			return progress;
		}
	}
}
