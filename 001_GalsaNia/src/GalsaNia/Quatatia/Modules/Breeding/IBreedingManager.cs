/*
 * Declares breeding services. These price a breeding from a male, a female, the breeding process
 * and the barn, and give the chance of a higher-level offspring and the fertility price. They also
 * start a breeding, buy bonus fodder for it and remove it.
 */
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Payment;

namespace GalsaNia.Quatatia.Modules.Breeding
{
    /// <summary>
    /// Members have implicit values 0 to 4 in declaration order, so default(BreedingState) is
    /// Possible, and reordering members changes their numbers.
    /// </summary>
    public enum BreedingState
    {
        Possible,
        NoCouple,
        NotEnoughAnimals,
        NoAnimals,
        InProgress
    }

    public interface IBreedingManager
    {
        /// <summary>
        /// Takes the same four inputs as CalculateHigherLevelChance, so both values can be computed
        /// from one selection.
        /// </summary>
        IPrice CalculateBreedingPrice(AnimalDataProvider maleData, AnimalDataProvider femaleData,
            VOBreedingProcess breedingProcess, EnclosureObjectDataProvider barnData);
        float CalculateHigherLevelChance(AnimalDataProvider maleData, AnimalDataProvider femaleData,
            VOBreedingProcess breedingProcess, EnclosureObjectDataProvider barnData);
        IPrice CalculateFertilityPrice(AnimalDataProvider maleData, AnimalDataProvider femaleData);
        VOBreedingProcess GetBreedingProcessForEnclosure(int enclosureId);
        void StartBreeding(AnimalDataProvider maleAnimal, AnimalDataProvider femaleAnimal, IPrice price);
        void BuyBonusFodder(VOBreedingProcess process,  AnimalDataProvider maleData, AnimalDataProvider femaleData);
        void RemoveBreeding(VOBreedingProcess breeding);
    }
}
