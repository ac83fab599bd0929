/*
 * Holds a user's full park state as lists per object kind. GetAllObjectsPackageWise lazily yields
 * two groups: enclosures alone first, then buildings, decorations, animals, enclosure objects,
 * plants, debris, NPCs and landmarks joined in that order; Cast is applied straight to each list,
 * so none may be null. PreHandle links each building to the upgrades whose Building_Instance_Id
 * equals its id, leaving building upgrades untouched when no upgrade list was sent.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia.ValueObjects;

namespace GalsaNia.Quatatia.WebServices.DataTransfer
{
	public class GetCompleteParkOfUserResponse : IPreHandleableWebResponse
	{
		public VOPark park { get; set; }

		public VOSortedPaths path { get; set; }
		public VOSortedTerrains terrain { get; set; }

		/// <summary>
		/// Aliases returning the same objects as path and terrain.
		/// </summary>
		public VOSortedPaths   path_legacy    => path;
		public VOSortedTerrains terrain_legacy => terrain;

		public List<VOAnimal>           animal           { get; set; }
		public List<VOBuilding>         building         { get; set; }
		public List<VODecoration>       decoration       { get; set; }
		public List<VOEnclosure>        enclosure        { get; set; }
		public List<VOPlant>            plant            { get; set; }
		public List<VOEnclosureObject>  enclosure_object { get; set; }
		public List<GalsaNia.Quatatia.Modules.Upgrades.VOUpgrade> Upgrades { get; set; }

		public List<GalsaNia.Assets.Park.Debris.VODebris> debris { get; set; }
		public List<GalsaNia.Quatatia.Modules.NPCs.VONPC> npcs { get; set; }

		public List<VOLandmark> landmark { get; set; }

		public List<string> tutorials_to_do  { get; set; }

		public IEnumerable<IEnumerable<VOParkObject>> GetAllObjectsPackageWise()
		{
			yield return enclosure.Cast<VOParkObject>();
			yield return building.Cast<VOParkObject>()
				.Concat(decoration.Cast<VOParkObject>())
				.Concat(animal.Cast<VOParkObject>())
				.Concat(enclosure_object.Cast<VOParkObject>())
				.Concat(plant.Cast<VOParkObject>())
				.Concat(debris.Cast<VOParkObject>())
				.Concat(npcs.Cast<VOParkObject>())
				.Concat(landmark.Cast<VOParkObject>());
		}

		public void PreHandle()
		{
			foreach (VOBuilding build in building) {
				var build1 = build;
				
				//Assign upgrade instances
				if (Upgrades != null) {
					// Where is deferred, so each building's Upgrades is a lazy filter over the
					// shared list, re-evaluated on every enumeration.
					build.Upgrades = Upgrades.Where(eachUpgrade => eachUpgrade.Building_Instance_Id == build1.id);
				}
			}
		}
	}
}
