/*
 * Holds one loaded game component: its id, its type and the visual objects GameComponentLoader
 * adds from child nodes.
 */
using GalsaNia.Core.Game;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Park
{
    public class GameObjectComponentDefinition
    {
        public string id;

        public string type;

        public List<VisualObjectDefinition> visualObjects = new List<VisualObjectDefinition>();

        public GameObjectComponentDefinition()
        {
        }
    }
}
