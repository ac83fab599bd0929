/*
 * Declares the parameterless callback raised when a moving effect reaches its target.
 */
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Effects
{
    public delegate void OnMoveTargetReached();
}
