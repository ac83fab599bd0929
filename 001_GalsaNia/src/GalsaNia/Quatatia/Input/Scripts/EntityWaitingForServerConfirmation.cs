/*
 * Positions the waiting icon at the average of the placement's occupied cells, with grid Y mapped
 * to negative world Z; Placement must be set first.
 */
using System.Linq;
using GalsaNia.Quatatia.Input.Scripts;
using UnityEngine;

namespace GalsaNia.Quatatia.Input.Scripts
{
	public class EntityWaitingForServerConfirmation : MoveToGameObject
	{
		public IPlacementInputMode Placement { get; set; }
		
		protected override Vector3 GetWorldPosition()
		{
			var sum = new Vector3();
			foreach (var cell in Placement.OccupiedCells)
			{
				sum += new Vector3(cell.X, 0, -cell.Y);
			}
			sum /= Placement.OccupiedCells.Count();
			return sum;
		}
	}
}
