/*
 * Radial loading indicator for a drag placement: it sits at the centre of the placement's occupied
 * cells and fills from empty to full over the park input's drag load duration.
 */
using System.Linq;
using GalsaNia.Quatatia.Input.Scripts;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Input.Scripts
{
	public class DragPlacementLoadInfo : MoveToGameObject
	{
		public ParkInputComponent ParkInput { get; set; }
		public IPlacementInputMode Placement { get; set; }
		
		public Image Icon;

		private float lerpValue;
		
		protected override Vector3 GetWorldPosition()
		{
			// Averages the cells; for cells (0,0) and (2,4) the centre is (1, 0, -2). An empty
			// cell list divides by zero and gives NaN.
			var sum = new Vector3();
			foreach (var cell in Placement.OccupiedCells)
			{
				sum += new Vector3(cell.X, 0, -cell.Y);
			}
			sum /= Placement.OccupiedCells.Count();
			return sum;
		}

		private void Update()
		{
			Icon.fillAmount = Mathf.Lerp(0f, 1f, lerpValue);
			if (lerpValue <= 1)
			{
				// The 0.05 s subtraction fills the bar slightly early: with a 1.05 s duration it
				// is full after 1 s. Overshooting 1 is harmless because Lerp clamps.
				lerpValue += Time.deltaTime / (ParkInput.DragPlacementLoadDuration - .05f);
			}
		}
	}
}
