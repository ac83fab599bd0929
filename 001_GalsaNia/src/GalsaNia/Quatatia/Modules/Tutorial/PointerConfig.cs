/*
 * Placement for the tutorial pointer, fixed at construction: anchor corners, an anchored offset
 * and a rotation in degrees about the Z axis. TutorialPointer.UpdatePosition applies all four to
 * its RectTransform.
 */
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Tutorial
{
    public class PointerConfig
    {
        public PointerConfig(Vector2 anchorMin, Vector2 anchorMax, Vector2 offset, float rotation)
        {
            AnchorMin = anchorMin;
            AnchorMax = anchorMax;
            Offset = offset;
            Rotation = rotation;
        }

        /// <summary>
        /// The anchors are normalized to the parent rect as RectTransform expects, from (0,0) at
        /// bottom-left to (1,1) at top-right.
        /// </summary>
        public Vector2 AnchorMin
        {
            get;
            private set;
        }

        public Vector2 AnchorMax
        {
            get;
            private set;
        }

        public Vector2 Offset
        {
            get;
            private set;
        }

        public float Rotation
        {
            get;
            private set;
        }
    }
}
