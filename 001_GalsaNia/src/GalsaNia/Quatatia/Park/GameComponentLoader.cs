/*
 * Reads component definitions from a graph serializer into a GameComponentRepository. Load walks
 * each gamecomponent child. LoadComponent reads the child's id, type and visualobject children,
 * and LoadVisualObject reads its element children through LoadVisualElement. The result is a
 * three-level tree stored under the component id.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Resources;

namespace GalsaNia.Quatatia.Park
{
    public class GameComponentLoader : IGraphLoader
    {
        private GameComponentRepository _repo;

        public GameComponentLoader(GameComponentRepository repo)
        {
            _repo = repo;
        }

        public void Load(IGraphSerializer element)
        {
            var gameComponentNodes = element.GetChildNodes("gamecomponent");

            foreach (IGraphSerializer gameComponentNode in gameComponentNodes)
            {
                var def = LoadComponent(gameComponentNode);

                if (def != null)
                {
                    _repo.Add(def.id, def);
                }
            }
        }

        private GameObjectComponentDefinition LoadComponent(IGraphSerializer gameComponentNode)
        {
            GameObjectComponentDefinition def = new GameObjectComponentDefinition();
            // Missing id or type attributes become empty strings.
            def.id = gameComponentNode.GetAttribute("id", string.Empty);
            def.type = gameComponentNode.GetAttribute("type", string.Empty);

            var visualNodes = gameComponentNode.GetChildNodes("visualobject");

            foreach (IGraphSerializer visualNode in visualNodes)
            {
                def.visualObjects.Add(LoadVisualObject(visualNode));
            }

            return def;
        }

        private VisualObjectDefinition LoadVisualObject(IGraphSerializer visualObjectNode)
        {
            VisualObjectDefinition def = new VisualObjectDefinition();

            def.id = visualObjectNode.GetAttribute("id", string.Empty);

            var elementNodes = visualObjectNode.GetChildNodes("element");

            foreach (IGraphSerializer elementNode in elementNodes)
            {
                def.elements.Add(LoadVisualElement(elementNode));
            }

            return def;
        }

        private VisualElementDefinition LoadVisualElement(IGraphSerializer elementNode)
        {
            VisualElementDefinition def = new VisualElementDefinition();

            def.cell = (Cell.GetCell(int.Parse(elementNode.GetAttribute("cellX", "0")),
                                    int.Parse(elementNode.GetAttribute("cellY", "0"))));

            // The element's first child, whatever its name, decides the type; that child's
            // attributes hold the suffix, offsets and scale.
            var elementType = elementNode.GetChildNode("*", 0);

            def.type = elementType.Name;
            def.suffix = elementType.GetAttribute("suffix", string.Empty);
            // The offset defaults are empty strings, which int.Parse rejects with FormatException,
            // so a missing offsetX or offsetY aborts loading. cellX, cellY and scale have
            // parseable defaults of 0, 0 and 1.0.
            def.offsetX = int.Parse(elementType.GetAttribute("offsetX", string.Empty));
            def.offsetY = int.Parse(elementType.GetAttribute("offsetY", string.Empty));
            def.scale = float.Parse(elementType.GetAttribute("scale", "1.0"));

            return def;
        }
    }
}
