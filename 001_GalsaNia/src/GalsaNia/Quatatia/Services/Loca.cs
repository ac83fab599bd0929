/*
 * Static facade that forwards each call to the ILocalization service, resolved from the
 * ServiceLocator on first use and kept in a static field afterwards.
 */
using System.Collections.Generic;
using GalsaNia.Core.Service;

namespace GalsaNia.Quatatia.Services
{
    public static class Loca
    {
        private static ILocalization _loca;

        private static ILocalization _Loca
        {
            get
            {
                if (_loca == null)
                {
                    _loca = ServiceLocator.Instance.GetService<ILocalization>();
                }

                return _loca;
            }
        }

        public static string Get(string key)
        {
            return _Loca.GetString(key);
        }

        /// <summary>
        /// Tokens are passed unchanged; Localization reads them as alternating name and value, and
        /// skips substitution when the count is odd.
        /// </summary>
        public static string Get(string key, params string[] tokens)
        {
            return _Loca.GetString(key, tokens);
        }

        public static string Get(string key, Dictionary<string, string> tokens)
        {
            return _Loca.GetString(key, tokens);
        }

        public static bool Has(string key)
        {
            return _Loca.HasKey(key);
        }
    }
}
