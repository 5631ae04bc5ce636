using System.Collections.Generic;

namespace Zallelia.Mynos.Extensions
{
    /// <summary>
    /// Adds the value under the key, or replaces the value already stored under it.
    /// </summary>
    public static class DictionaryExtensions
    {
        public static void AddOrUpdate<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            dictionary[key] = value;
        }
    }
}
