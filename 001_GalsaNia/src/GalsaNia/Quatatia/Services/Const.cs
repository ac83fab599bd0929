/*
 * Static shortcut to the IGameConstants service: the first Get or Has call resolves it from the
 * ServiceLocator and keeps it in a static field, so a service registered later is never picked up.
 */
using GalsaNia.Core.Service;

namespace GalsaNia.Quatatia.Services
{
    public static class Const
    {
        private static IGameConstants _gameConstants;

        public static float Get(string key)
        {
            if (_gameConstants == null)
            {
                _gameConstants = ServiceLocator.Instance.GetService<IGameConstants>();
            }

            return _gameConstants.GetNumber(key);
        }

        public static bool Has(string key)
        {
            if (_gameConstants == null)
            {
                _gameConstants = ServiceLocator.Instance.GetService<IGameConstants>();
            }

            return _gameConstants.HasKey(key);
        }
    }
}
