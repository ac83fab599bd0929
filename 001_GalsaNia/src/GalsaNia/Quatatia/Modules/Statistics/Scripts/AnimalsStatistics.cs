/*
 * Builds a swipe list with one row per animal template. Refresh counts, for every template, the
 * park animals whose AnimalDataProvider.AnimalID matches the template's animal_id, stores that
 * count per template, and passes the templates to the list. UpdateSlot hands the stored statistics
 * service, the count and the template's card to AnimalStatisticSlot; ResetSlot passes null so the
 * slot shows its empty view.
 */
using Galsania.Assets.Quatatia.Modules.Statistics.Scripts;
using Galsania.Quatatia.Modules.StartData;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Factories;
using GalsaNia.Quatatia.ValueObjects;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Statistics.Scripts
{
    public class AnimalsStatistics : ViewModelBehavior
    {
        private IStatistics _statistic;
        private ICardManager _cards;

        public SwipeListConfig SwipeListConfig;

        private SwipeListContentProvider<AnimalStatisticSlot, VOAnimalsTemplate> _pageContentProvider;

        private Dictionary<VOAnimalsTemplate, float> _animalsCount;

        public override void OnAwake()
        {
            base.OnAwake();

            if (_pageContentProvider == null)
            {
                _pageContentProvider = new SwipeListContentProvider<AnimalStatisticSlot, VOAnimalsTemplate>(SwipeListConfig)
                {
                    UpdateDelegate = UpdateSlot,
                    ResetDelegate = ResetSlot
                };
            }
            _animalsCount = new Dictionary<VOAnimalsTemplate, float>();
        }

        public void Refresh(IStatistics statistic, AnimalFactory factoryManager, IEnumerable<GameEntity> animals, ICardManager cards)
        {
            _statistic = statistic;
            _cards = cards;

            // Cleared because Add below throws on a key left over from an earlier refresh.
            _animalsCount.Clear();

            IEnumerable<VOAnimalsTemplate> available = factoryManager.Templates.GetTemplates();

            int index = 0;

            // Compares every template with every animal; e.g. 3 lions among 10 animals store 3 for
            // the lion template and 0 for templates with no animals.
            foreach (VOAnimalsTemplate availableAnimal in available)
            {
                foreach (var animal in animals)
                {
                    AnimalDataProvider animalData = animal.GetModule<AnimalDataProvider>();
                    if (availableAnimal.animal_id == animalData.AnimalID)
                    {
                        index++;
                    }
                }
                // Each template may appear only once in the sequence, or Add throws
                // ArgumentException.
                _animalsCount.Add(availableAnimal, index);
                index = 0;
            }

            // The same template sequence is enumerated again by the list, so it must yield the
            // same template objects used as keys above.
            _pageContentProvider.UpdateData(available);
            SwipeListConfig.UpdateDataProvider(_pageContentProvider);
        }

        void UpdateSlot(AnimalStatisticSlot sl, VOAnimalsTemplate data, int index)
        {
            // Looks the count up by template object; a template not seen during Refresh throws
            // KeyNotFoundException.
            sl.Refresh(_statistic, data.animal_id, _animalsCount[data], _cards.GetCard(data.card_id));
        }

        void ResetSlot(AnimalStatisticSlot sl, int index)
        {
            // Null statistics switches the slot to Empty; the other arguments are ignored then.
            sl.Refresh(null, 0, 0, null);
        }
    }
}
