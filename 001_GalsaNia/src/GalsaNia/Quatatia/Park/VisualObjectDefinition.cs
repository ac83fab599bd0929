/*
 * Holds an id and an ordered element list, filled in by GameComponentLoader.LoadVisualObject.
 */
using GalsaNia.Core.Game;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Park
{
    public class VisualObjectDefinition
    {
        public string id;

        public List<VisualElementDefinition> elements = new List<VisualElementDefinition>();

        public VisualObjectDefinition()
        {
        }
    }
}
