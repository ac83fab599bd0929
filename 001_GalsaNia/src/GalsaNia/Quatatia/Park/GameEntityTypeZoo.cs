/*
 * Adds the park's entity categories to GameEntityType as static instances, each created once in
 * the static constructor with its type string. The protected constructor lets only this class and
 * derived classes create further instances.
 */
using GalsaNia.Core.Game.Entities;

namespace GalsaNia.Quatatia.Park
{
    public class GameEntityTypeZoo : GameEntityType
    {
        protected GameEntityTypeZoo(string type)
            : base(type)
        {
        }

        static GameEntityTypeZoo()
        {
            ANIMALS = new GameEntityTypeZoo("animals");
            BUILDINGS = new GameEntityTypeZoo("buildings");
            DECORATIONS = new GameEntityTypeZoo("decorations");
            ENCLOSURES = new GameEntityTypeZoo("enclosures");
            // "enclosureObjects" is the same string EnclosureObjectFactory passes as its resource
            // prefix.
            ENCLOSURE_OBJECTS = new GameEntityTypeZoo("enclosureObjects");
            PLANTS = new GameEntityTypeZoo("plants");
            DEBRIS = new GameEntityTypeZoo("debris");
            NPC = new GameEntityTypeZoo("npc");
            LANDMARK = new GameEntityTypeZoo("landmarks");
        }

        public static GameEntityType PLANTS { get; private set; }
        public static GameEntityType ANIMALS { get; private set; }
        public static GameEntityType BUILDINGS { get; private set; }
        public static GameEntityType DECORATIONS { get; private set; }
        public static GameEntityType ENCLOSURES { get; private set; }
        public static GameEntityType ENCLOSURE_OBJECTS { get; private set; }
        public static GameEntityType DEBRIS { get; private set; }
        public static GameEntityType NPC { get; private set; }
        public static GameEntityType LANDMARK { get; private set; }
    }
}
