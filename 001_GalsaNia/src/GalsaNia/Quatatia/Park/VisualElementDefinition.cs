/*
 * Holds one visual element's cell, type, suffix, offsets and scale, as filled in by
 * GameComponentLoader.LoadVisualElement.
 */
using GalsaNia.Core.Game;

namespace GalsaNia.Quatatia.Park
{
    public class VisualElementDefinition
    {
        public Cell cell;
        public string type;
        public string suffix;
        public int offsetX;
        public int offsetY;
        public float scale;

        public VisualElementDefinition()
        {
        }
    }
}
