/*
 * Tuning values for the entity wobble animation: every entity kind wobbles for 0.1 seconds, and
 * each magnitude moves along Y only.
 */
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Effects
{
	public static class EntityEffectValues
	{
		public const float BUILDING_WOBBLE_DURATION = 0.1f;
		public const float ANIMAL_WOBBLE_DURATION = 0.1f;
		public const float DECORATION_WOBBLE_DURATION = 0.1f;
		public const float ENCLOSURE_WOBBLE_DURATION = 0.1f;
		public const float ENCLOSUREOBJECT_WOBBLE_DURATION = 0.1f;
		/// <summary>
		/// Vector3 cannot be const, so these are mutable statics; a write anywhere changes them for
		/// all readers.
		/// </summary>
		public static Vector3 BUILDING_WOBBLE_MAGNITUDE = new Vector3(0f, 0.1f, 0f);
		public static Vector3 ANIMAL_WOBBLE_MAGNITUDE = new Vector3(0f, 0.3f, 0f);
		public static Vector3 DECORATION_WOBBLE_MAGNITUDE = new Vector3(0f, 0.3f, 0f);
		public static Vector3 ENCLOSURE_WOBBLE_MAGNITUDE = new Vector3(0f, 0.2f, 0f);
		public static Vector3 ENCLOSUREOBJECT_WOBBLE_MAGNITUDE = new Vector3(0f, 0.2f, 0f);
	}
}
