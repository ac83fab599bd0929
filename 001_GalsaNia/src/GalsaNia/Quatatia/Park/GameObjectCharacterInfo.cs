/*
 * Plain data holder of three float settings implementing IExtendedGameObjectDefinition, with no
 * behavior of its own.
 */
namespace GalsaNia.Quatatia.Park
{
    public class GameObjectCharacterInfo : IExtendedGameObjectDefinition
    {
        public GameObjectCharacterInfo()
        {
        }

        public float speed;
        public float idleProbability;
        public float walkVariationProbabilty;
    }
}
