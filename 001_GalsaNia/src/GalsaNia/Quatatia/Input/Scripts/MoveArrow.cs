/*
 * Holds a Direction vector for other components to read; it has no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace GalsaNia.Quatatia.Input.Scripts
{
	public class MoveArrow : MonoBehaviour
	{
		public Vector2 Direction;
	}
}
