/*
 * Declares a Unity component with no fields or behaviour of its own.
 */
using UnityEngine;

namespace GalsaNia.Assets.Quatatia.Modules.Effects
{
    public class CardEffectViewModel : MonoBehaviour
    {
        public CardEffectViewModel()
        {
        }
    }
}
