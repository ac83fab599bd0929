/*
 * Data passed to the breeding window: the enclosure entity, its enclosure object data provider and
 * its breeding module, all set by the caller.
 */
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Modules.Breeding {
	public class BreedingWindowAction : BaseWindowAction
	{
		public BreedingWindowAction() {
		}

        public GameEntity Enclosure { get; set; }
		public EnclosureObjectDataProvider BreedingObjectDataProvider { get; set; }
        public EnclosureObjectBreedingModule BreedingModule { get; set; }
	}
}
