/*
 * Declares a generic key-value dictionary contract with explicit get, set and count methods,
 * enumerated through the non-generic IEnumerator.
 */
using System.Collections;

namespace Zallelia.Mynos.Collections
{
    public interface ISerializableDictionary<TKey, TValue>
    {
        TValue GetValue(TKey key);
        void SetValue(TKey key, TValue value);

        int GetCount();

        bool ContainsKey(TKey key);

        void Add(TKey key, TValue value);

        bool TryGetValue(TKey key, out TValue value);

        bool Remove(TKey key);

        void Clear();

        IEnumerator GetEnumerator();
    }
}
