using GalsaNia.Core.Service;

namespace GalsaNia.Quatatia.Services
{
    /// <summary>
    /// Static shortcut to IGameConstants; the service is looked up on each use, so a restart's
    /// new constants are read.
    /// </summary>
    public static class Const
    {
        /// <summary>
        /// Throws if the key is missing or constants are not loaded; check with Has first when
        /// unsure.
        /// </summary>
        public static float Get(string key)
        {
            return ServiceLocator.Instance.GetService<IGameConstants>().GetNumber(key);
        }

        public static bool Has(string key)
        {
            return ServiceLocator.Instance.GetService<IGameConstants>().HasKey(key);
        }
    }
}
