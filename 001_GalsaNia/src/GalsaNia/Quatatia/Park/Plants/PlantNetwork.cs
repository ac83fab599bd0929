/*
 * Finds the group of same-type plants linked to a starting plant, where plants link when they sit
 * exactly two cells apart on one axis. It loads every plant entity with the start's plant_id, then
 * runs a stack-based flood fill from the start plant. Each plant is struck from the candidate list
 * once reached, so it is visited only once. The result is sorted by Y, and by X within equal Y,
 * because LINQ's OrderBy is stable.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.Quatatia.Park.Plants
{
	public static class PlantNetwork
	{
		public static IEnumerable<PlantDataProvider> CalcFieldNetwork(PlantDataProvider startingPlant, IEntityManager entityManager)
		{
			int requiredPlantId = startingPlant.Data.plant_id;

			List<PlantDataProvider> plants = entityManager.GetEntitiesOfType(GameEntityTypeZoo.PLANTS)
				.Select(e => e.GetModule<PlantDataProvider>()).Where(p => p.Data.plant_id == requiredPlantId)
				.ToList();

			Stack<PlantDataProvider> toCheckPlants = new Stack<PlantDataProvider>();
			Stack<PlantDataProvider> foundPlants = new Stack<PlantDataProvider>();

			List<PlantDataProvider> toRemove = new List<PlantDataProvider>();

			toCheckPlants.Push(startingPlant);
			toRemove.Add(startingPlant);

			while (toCheckPlants.Count > 0) {
				PlantDataProvider toCheckPlant = toCheckPlants.Pop();
				Cell position = toCheckPlant.Owner.Spatial.Cell;
		
				foreach (PlantDataProvider plant in plants) {
					Cell otherPosition = plant.Owner.Spatial.Cell;

					// && binds tighter than ||, so this means "two apart in X with the same Y, or
					// two apart in Y with the same X". For example, (4,6) links to (6,6) but not
					// to the diagonal (6,8).
					if ((otherPosition.X - 2 == position.X || otherPosition.X + 2 == position.X) && otherPosition.Y == position.Y || 
						(otherPosition.Y - 2 == position.Y || otherPosition.Y + 2 == position.Y) && otherPosition.X == position.X) {
						toCheckPlants.Push(plant);
						toRemove.Add(plant);
					}
				}

				// Removing the queued plants here keeps them from being pushed again as a
				// neighbour of a later plant. The start plant is queued for removal as well, so it
				// is not rediscovered.
				toRemove.ForEach(p => plants.Remove(p));
				foundPlants.Push(toCheckPlant);
				toRemove.Clear ();
			}

			return foundPlants.OrderBy (r => r.Owner.Spatial.Cell.X).OrderBy (r => r.Owner.Spatial.Cell.Y).ToList ();
		}
	}
}
