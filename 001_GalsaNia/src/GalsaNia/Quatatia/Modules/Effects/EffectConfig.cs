/*
 * Bundles optional effect settings: colour, position and effect type, each null when unset.
 */
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Effects
{
    public class EffectConfig
    {
        public Color? EffectColor { get; set; }

        public Vector2? Position { get; set; }

        public EffectType? EffectType { get; set; }

        public EffectConfig()
        {
        }
    }
}
