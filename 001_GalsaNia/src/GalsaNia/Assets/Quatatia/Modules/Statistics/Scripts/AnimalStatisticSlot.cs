/*
 * Shows one animal's row: its card icon, how many are in the park, and the sold, bred and
 * level-ten breeding counts read from the statistics service. A null statistics argument switches
 * the row to its Empty placeholder, which AnimalsStatistics uses to reset a recycled slot.
 */
using GalsaNia.Quatatia;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;


namespace Galsania.Assets.Quatatia.Modules.Statistics.Scripts
{
    public class AnimalStatisticSlot : ViewModelBehavior
    {
        public CardImage AnimalIcon;

        public Text InPark;
        public Text Sold;
        public Text Bred;
        public Text LevelTen;

        public GameObject Empty;
        public GameObject Full;

        public void Refresh(IStatistics statistic, int animalID, float countInPark, ICard card)
        {
            // Both objects are toggled before the early return, so a reset slot hides the Full
            // view and shows no stale numbers.
            Empty.gameObject.SetActive(statistic == null);
            Full.gameObject.SetActive(statistic != null);

            if (statistic == null)
                return;

            AnimalIcon.Card = card;
            InPark.text = countInPark + string.Empty;
            Sold.text = statistic.GetActionAmount(AnimalActions.SOLD, animalID) + string.Empty;
            Bred.text = statistic.GetActionAmount(AnimalActions.BRED, animalID) + string.Empty;
            // Reads the per-animal key built by GetBreedingActionForLevel(10), which
            // AnimalActionProvider prefills for levels 1 to 10.
            LevelTen.text = statistic.GetActionAmount(AnimalActions.GetBreedingActionForLevel(10), animalID) + string.Empty;
        }
    }
}
