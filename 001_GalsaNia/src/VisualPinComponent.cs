/*
 * Holds one pin instance's base and icon renderers and the PinConfig it currently shows.
 */
using GalsaNia.Quatatia.Modules.Pins;
using UnityEngine;
using UnityEngine.UI;

public class VisualPinComponent : MonoBehaviour
{
    public SpriteRenderer PinBase;
    public SpriteRenderer PinIcon;

    public PinConfig Config
    {
        get; 
        set;
    }
}
