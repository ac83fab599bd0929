using System.Collections.Generic;

namespace GalsaNia.Core.Resources
{
    /// <summary>
    /// Base of the repositories that keep loaded definitions by key. A definition added again under
    /// the same key replaces the earlier one.
    /// </summary>
    public class Definitions<TKey, TValue>
    {
        private readonly Dictionary<TKey, TValue> _definitions = new Dictionary<TKey, TValue>();

        protected void AddDefinition(TKey key, TValue value)
        {
            _definitions[key] = value;
        }

        public bool Contains(TKey key)
        {
            return _definitions.ContainsKey(key);
        }

        /// <summary>
        /// Throws KeyNotFoundException for an unknown key; callers check Contains first.
        /// </summary>
        public TValue GetEntry(TKey key)
        {
            return _definitions[key];
        }
    }
}
