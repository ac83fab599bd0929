/*
 * Stores component definitions by string id; Add forwards to the inherited AddDefinition and is
 * called by GameComponentLoader.Load.
 */
using GalsaNia.Core.Resources;

namespace GalsaNia.Quatatia.Park
{
    public class GameComponentRepository : Definitions<string, GameObjectComponentDefinition>
    {
        public GameComponentRepository()
            : base()
        {
        }

        public void Add(string key, GameObjectComponentDefinition comp)
        {
            AddDefinition(key, comp);
        }
    }
}
