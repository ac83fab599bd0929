using System.Linq;
using System.Collections.Generic;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Factories;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Tasks;
using System;

namespace GalsaNia.Quatatia.Modules.Tasks.Progress
{
	/// <summary>
	/// Calculates progress for BUILD_NEW_ANIMAL_BY_RARITY based on the number of unique animal cards we have of the specified rarity.
	/// </summary>
	public class BuildNewAnimalByRarityProgress : BuildNewAnimalProgress, ITaskProgress
	{
		CardRarity _rarity;
		ICardManager _cards;
		IEntityManager _entityManager;

		public BuildNewAnimalByRarityProgress(IFactoryManager factoryManager, IEntityManager entityManager, ICardManager cards, CardRarity rarity) : base(factoryManager)
		{
			_cards = cards;
			_rarity = rarity;
			_entityManager = entityManager;
		}

		public float CalcProgress ()
		{
			var animals = _entityManager.GetEntitiesOfType(GameEntityTypeZoo.ANIMALS);

			var animalCardsIDs = new List<int>();
			
			foreach(GameEntity animal in animals)
			{
				AnimalDataProvider data = animal.GetModule<AnimalDataProvider>();
				
				// Animal entities without an AnimalDataProvider are skipped, as in the
				// category count.
				if(data == null)
				{
					continue;
				}
				int animalCardId = GetAnimalCardId(data);

				//throwing out animals with card_id below 0
				if(animalCardId <= 0)
				{
					continue;
				}

				if(animalCardsIDs.Contains(animalCardId))
				{	
					continue;
				}
				
				// Rarity is looked up from the animal's own card while deduplication uses the
				// parent card.
				ICard card = _cards.GetCard(data.CardId);
				if(card != null && card.rarity == _rarity)
				{
					animalCardsIDs.Add(animalCardId);
				}

			}

			return animalCardsIDs.Count;
		}
	}
}
