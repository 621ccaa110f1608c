using System.Collections.Generic;

namespace WelraTro.Toolkit
{
    /// <summary>
    /// Key-Value map based on multiple item keys (non-order dependent)
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class DictionaryMap<T> : CompositeKeyMap<T>
    {
        /// <summary>
        /// Values are keyed by the int hash of a composite key, so distinct keys with the same hash
        /// share one entry.
        /// </summary>
        private readonly Dictionary<int, T> m_cache = new Dictionary<int, T>();

        protected override T GetValue(int hash)
        {
            if (m_cache.TryGetValue(hash, out var value))
            {
                return value;
            }
            // A missing hash returns default(T), which Find in the base class skips as absent when
            // it is null.
            return default(T);
        }

        protected override bool SetValue(int hash, T value, object userArgs) //return if new
        {
            // Returns true only on first insertion, so the base class registers partial keys once
            // per key.
            bool isNew = !m_cache.ContainsKey(hash);
            m_cache[hash] = value;
            return isNew;
        }

        protected override void RemoveValue(int hash)
        {
            m_cache.Remove(hash);
        }
        protected override void ClearValues()
        {
            m_cache.Clear();
        }
    }
}
