/*
 * Computes task progress as the number of distinct cards in a card-category bitmask that back at
 * least one existing entity of a given type. The entity manager supplies the entities. Each
 * entity's ParkObjectDataProvider names its card, and the card manager supplies that card's
 * category.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Modules.Tasks.Progress
{
    public class BuildNewEntityByCardCategoryProgress : ITaskProgress
    {
        private IEntityManager _entityManager;
        private int _cardCategory;
        private GameEntityType _entityType;
        private ICardManager _cards;

        public BuildNewEntityByCardCategoryProgress(IEntityManager entityManager, ICardManager cards, int cardCategory, GameEntityType entityType)
        {
            _entityManager = entityManager;
            _cards = cards;
            _cardCategory = cardCategory;
            _entityType = entityType;
        }

        public float CalcProgress()
        {
            IEnumerable<GameEntity> entities = _entityManager.GetEntitiesOfType(_entityType);
            // Holds the card ids already counted, so several entities built from one card add only
            // one; e.g. three entities of card 12 give 1.
            List<int> alreadyCountedCards = new List<int>();
            foreach (var entity in entities)
            {
                ParkObjectDataProvider dataProvider = entity.GetModule<ParkObjectDataProvider>();
                if (alreadyCountedCards.Contains(dataProvider.CardId))
                    continue;
                
                ICard card = _cards.GetCard(dataProvider.CardId);
                // Any shared bit is enough: category 6 matches card category 4.
                if ((card.category & _cardCategory) > 0)
                    alreadyCountedCards.Add(card.Id);
            }

            return alreadyCountedCards.Count;
        }
    }
}
