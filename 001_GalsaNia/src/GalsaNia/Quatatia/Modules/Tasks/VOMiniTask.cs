/*
 * Plain data object for a mini task template; the sprite name is write-only from outside and read
 * back through the two sprite getters.
 */
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Tasks
{
    public class VOMiniTask : IMiniTask
    {
        public VOMiniTask()
        {
        }

        public int Id { get; set; }
        public string Task { get; set; }

        public string Category { get; set; }

        public int Xp { get; set; }

        public int Importance { get; set; }

        public string Condition { get; set; }

        public string Name { get; set; }

        public string Image { private get; set; }

        public string GetSmallSpriteName()
        {
            return Image;
        }

        public string GetBigSpriteName()
        {
            // Big and small sprites share the same Image name.
            return GetSmallSpriteName();
        }
    }
}
