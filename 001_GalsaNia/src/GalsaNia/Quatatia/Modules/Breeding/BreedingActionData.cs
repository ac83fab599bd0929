/*
 * Immutable pair of an animal id and a breeding level; the private setters mean both values are
 * fixed by the constructor.
 */
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Modules.Breeding
{
	public class BreedingActionData
	{
        public BreedingActionData(int animalId, int level)
        {
            AnimalId = animalId;
            Level = level;
        }

        public int AnimalId { get; private set; }
        public int Level { get; private set; }
    }
}
