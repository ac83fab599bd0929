/*
 * Marker whose object name SetAnimator uses as the sprite-name suffix.
 */
using UnityEngine;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Service;

public class VisualObjectRootComponent : MonoBehaviour
{
    public void Start()
    {
    }
}
