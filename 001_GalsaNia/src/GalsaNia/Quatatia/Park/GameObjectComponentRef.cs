/*
 * Plain data holder of six strings; GenericFactory.GetCardImageName reads id and skin to build a
 * card image name.
 */
using GalsaNia.Core.Game;

namespace GalsaNia.Quatatia.Park
{
    public class GameObjectComponentRef
    {
        public string id;

        public string compref;

        public string type;

        public string skin;

        public string resourcePack;

        public string state;

        public GameObjectComponentRef()
        {
        }
    }
}
