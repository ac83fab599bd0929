/*
 * Builds a swipe list of building cards, leaving out cards in MARKET_CATEGORY, with how many of
 * each are placed in the park. Refresh matches each card's Id with the CardId of every building's
 * BuildingDataProvider and stores the count per card. UpdateSlot shows that count with the card's
 * image; ResetSlot shows the empty state.
 */
using Galsania.Quatatia.Modules.StartData;
using GalsaNia.Assets.Quatatia.Modules.Statistics.Scripts;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Plants;
using GalsaNia.Quatatia.Park;
using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.Quatatia.Modules.Statistics.Scripts
{
    public class BuildingsStatistics : ViewModelBehavior
    {
        /// <summary>
        /// Cards in this category are left out of the list.
        /// </summary>
        private const int MARKET_CATEGORY = 16;

        private SwipeListContentProvider<StatisticSlot, ICard> _pageContentProvider;
        public SwipeListConfig SwipeListConfig;

        private Dictionary<ICard, float> _buildingsCount;

        public override void OnAwake()
        {
            base.OnAwake();

            if (_pageContentProvider == null)
            {
                _pageContentProvider = new SwipeListContentProvider<StatisticSlot, ICard>(SwipeListConfig)
                {
                    UpdateDelegate = UpdateSlot,
                    ResetDelegate = ResetSlot
                };
            }
            _buildingsCount = new Dictionary<ICard, float>();

        }

        public void Refresh(
            IEnumerable<ICard> cards,
            IEnumerable<GameEntity> buildings)
        {

            _buildingsCount.Clear();

            // A deferred LINQ query: it is evaluated in the loop below and again by the list
            // provider, so cards must yield the same instances both times for the count lookups in
            // UpdateSlot to find them.
            IEnumerable<ICard> available = cards.Where(c => c.HasCardInfo<BuildingCardInfo>() && c.category != MARKET_CATEGORY);

            int index = 0;
            // For example a card with 2 placed buildings stores 2; a card with none stores 0 and
            // shows the greyed icon.
            foreach (ICard card in available)
            {
                foreach (var building in buildings)
                {
                    BuildingDataProvider buildingData = building.GetModule<BuildingDataProvider>();
                    if (card.Id == buildingData.CardId)
                    {
                        index++;
                    }
                }
                _buildingsCount.Add(card, index);
                index = 0;
            }
            _pageContentProvider.UpdateData(available);
            SwipeListConfig.UpdateDataProvider(_pageContentProvider);
        }

        void UpdateSlot(StatisticSlot sl, ICard card, int index)
        {
            // The card overload sets both images before the visibility check.
            sl.Refresh(_buildingsCount[card], card);
        }

        void ResetSlot(StatisticSlot sl, int index)
        {
            // -1 shows Empty and, with no card passed, leaves the previous images in place.
            sl.Refresh(-1);
        }
    }
}
