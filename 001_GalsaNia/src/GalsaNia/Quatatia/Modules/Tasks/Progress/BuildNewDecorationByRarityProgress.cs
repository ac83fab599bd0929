/*
 * Counts distinct decoration card ids whose card in the card manager has the requested rarity. It
 * overrides the base calculation, so the decoration-type filter of the base class plays no part.
 */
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
	/// Calculates progress for BUILD_NEW_DECORATION_BY_RARITY based on the number of decorations we have.
	/// </summary>
	public class BuildNewDecorationByRarityProgress : BuildNewDecorationProgress, ITaskProgress
	{
		CardRarity _rarity;
		ICardManager _cards;

		public BuildNewDecorationByRarityProgress(IEntityManager entityManager, ICardManager cards, CardRarity rarity) : base(entityManager, null)
		{
			_cards = cards;
			_rarity = rarity;
			_entityManager = entityManager;
		}

		public override float CalcProgress ()
		{
			var decorations = _entityManager.GetEntitiesOfType(GameEntityTypeZoo.DECORATIONS);

			var decorationCardIds = new List<int>();
		
			
			foreach(GameEntity decoration in decorations)
			{
				DecorationDataProvider data = decoration.GetModule<DecorationDataProvider>();
				
				// Ids already counted are skipped before the card lookup, so each card id adds at
				// most one.
				if(decorationCardIds.Contains(data.CardId))
				{	
					continue;
				}
				
				// Ids with no card or another rarity are not recorded, so they are looked up again
				// for each later decoration carrying them.
				ICard card = _cards.GetCard(data.CardId);
				if(card != null && card.rarity == _rarity)
				{
					decorationCardIds.Add(data.CardId);
				}

			}

			return decorationCardIds.Count;
		}
	}
}
