/*
 * Holds the settings for one pin: its type, optional base type, icon path, lifetime, prefab id,
 * colour, depth, offsets and provider, with defaults for a never-expiring pin that is removed on
 * click and uses the Default prefab.
 */
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Pins {

	public class PinConfig {

        public const string PREFAB_DEFAULT      = "Default";
        public const string PREFAB_BUBBLE       = "Bubble";
        public const string PREFAB_SPECIAL      = "Special";
        public const string PREFAB_PRODUCTION   = "Production";
        public const string PREFAB_IDLE         = "Idle";
        
        public string   PinBase;
        public string   PinType;
        public string   IconPath;
        public float    LifeTime        = float.PositiveInfinity;
        public bool     RemoveOnClick   = true;
        public string   PrefabId        = PREFAB_DEFAULT;
        public Color    Color           = Color.white;
        public int      Depth           = 1;
        public IPinProvider PinProvider;
        public int      OffsetX;
        public int      OffsetY;

        public PinConfig(string pinType, string pinBaseType = null, float lifeTime = float.PositiveInfinity) {
            
            PinType     = pinType;
            // The icon path is built from the type, so type "Gold" gives "Pins/pin_icon_Gold";
            // reassign IconPath afterwards to use another icon.
            IconPath    = "Pins/pin_icon_" + pinType;
            PinBase     = pinBaseType;
            LifeTime    = lifeTime;
        }
    }
}
