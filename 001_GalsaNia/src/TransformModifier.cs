using UnityEngine;

/// <summary>
/// Marks a transform whose layout a view changes at runtime (set in the inspector).
/// </summary>
public class TransformModifier : MonoBehaviour
{
}
