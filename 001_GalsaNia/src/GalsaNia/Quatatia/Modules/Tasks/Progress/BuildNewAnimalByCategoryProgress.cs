using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Factories;
using GalsaNia.Quatatia.Modules.Cards;

namespace GalsaNia.Quatatia.Modules.Tasks.Progress
{
	/// <summary>
	/// Calculates progress for BUILD_NEW_ANIMAL based on the number of animals we have.
	/// </summary>
	public class BuildNewAnimalByCategoryProgress : BuildNewAnimalProgress, ITaskProgress
	{		
		private int _enclosureTypes;
		private IEntityManager _entityManager;
		public BuildNewAnimalByCategoryProgress (IFactoryManager factoryManager, IEntityManager entityManager, int enclosureTypes)
			: base(factoryManager)
		{
			_enclosureTypes = enclosureTypes;
			_entityManager = entityManager;
			
		}

		public float CalcProgress ()
		{
			//General HQ null check
			if(_entityManager == null)
				return 0;
				
			var animals = _entityManager.GetEntitiesOfType(GameEntityTypeZoo.ANIMALS);
		   
			var animalCardsIDs = new List<int>();

			//Pond/HQ null check
			if (animals == null)
				return 0;

			//runing through each animal
			//excluding animal entity refrefences which causes crashes with "Object reference not set to an instance of an object"
			foreach(var animalDataProvider in animals.Where(a=>a!=null).SelectMany(a=>a.GetModules<AnimalDataProvider>()))
			{
				if (animalDataProvider == null)
				{
					continue;
				}

				AnimalDataProvider data = animalDataProvider;

				int animalCardId = GetAnimalCardId (data);

				//throwing out animals with card_id below 0
				if (animalCardId <= 0 || animalCardsIDs.Contains(animalCardId))
				{
					continue;
				}

				//if the enclosure of the animal could not be found we will skip it, we now throw out animals in limbo
				if(data.EnclosureEntity == null)
				{
					continue;
				}

				//check if the enclosure's type matches the allowed enclosure type
				var enclosure = data.EnclosureEntity.GetModule<EnclosureDataProvider>();
				if(enclosure != null  && (enclosure.EnclosureTypes & _enclosureTypes) > 0)
				{
					//if the animal was not in list before add it.
					animalCardsIDs.Add(animalCardId);
				}
			}
			return animalCardsIDs.Count;
		}
	}
}
