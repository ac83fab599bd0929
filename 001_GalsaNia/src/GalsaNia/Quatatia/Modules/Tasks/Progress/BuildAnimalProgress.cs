using System;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Modules.Tasks.Progress
{
	/// <summary>
	/// Calculates progress for BUILD_ANIMAL based on the number of animals we have that are allowed in specified enclosure type.
	/// The restrictions may be combinations of FLAGS.
	/// </summary>
	public class BuildAnimalProgress : ITaskProgress
	{
		private IEntityManager _entityManager;
		private int _enclosureTypes;

		public BuildAnimalProgress(IEntityManager entityManager, int enclosureTypes)
		{
			_entityManager = entityManager;
			_enclosureTypes = enclosureTypes;
		}

		/// <summary>
		/// Duplicates are counted; animals without a data module are skipped.
		/// </summary>
		public float CalcProgress ()
		{
			int progress = 0;

			var animals = _entityManager.GetEntitiesOfType(GameEntityTypeZoo.ANIMALS);

			foreach (GameEntity animal in animals)
			{
				AnimalDataProvider animalDataProvider = animal.GetModule<AnimalDataProvider> ();

				if (animalDataProvider != null && (animalDataProvider.AllowedEnclosureTypes & _enclosureTypes) > 0)
				{
					progress++;
				}
			}
			return progress;
		}
	}
}
