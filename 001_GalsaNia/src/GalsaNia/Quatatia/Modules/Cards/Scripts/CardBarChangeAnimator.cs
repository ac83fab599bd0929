/*
 * Declares a component with no members, adding nothing to MonoBehaviour.
 */
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Cards.Scripts
{
	public class CardBarChangeAnimator : MonoBehaviour
	{
	}
}
