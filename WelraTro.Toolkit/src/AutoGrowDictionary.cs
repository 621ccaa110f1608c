using System;
using System.Collections;
using System.Collections.Generic;

namespace WelraTro.Toolkit
{
    /// <summary>
    /// Represents a collection of keys and values that automatically adds new entry when none exist.
    /// </summary>
    /// <typeparam name="TKey">The type of the keys in the dictionary.</typeparam>
    /// <typeparam name="TValue">The type of the values in the dictionary.</typeparam>
    public class AutoGrowDictionary<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
        where TValue:class,new()
    {
        /// <summary>
        /// Only FindOrAdd and Find lock this dictionary; Clear and enumeration take no lock.
        /// </summary>
        private readonly Dictionary<TKey, TValue> _dict = new Dictionary<TKey, TValue>();

        /// <summary>
        /// Finds the entry.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        public TValue Find(TKey key)
        {
            // A missing key leaves value as null, which callers use as the not-found signal.
            lock (_dict)
            {
                _dict.TryGetValue(key, out TValue value);
                return value;
            }
        }

        /// <summary>
        /// Finds or adds the entry using the specified factory.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="factory">The factory.</param>
        /// <returns></returns>
        public TValue FindOrAdd(TKey key, Func<TValue> factory)
        {
            lock (_dict)
            {
                if (_dict.TryGetValue(key, out TValue value))
                    return value;
                // The factory runs inside the lock, so it must not call back into this dictionary
                // from another thread.
                var entry = factory();
                _dict.Add(key, entry);
                return entry;
            }
        }

        /// <summary>
        /// Finds the or add.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="entry">The entry.</param>
        /// <returns></returns>
        public TValue FindOrAdd(TKey key, TValue entry = null)
        {
            // The same entry instance is stored as given; with none, a new TValue is created per
            // missing key.
            return FindOrAdd(key, () => entry ?? new TValue());
        }

        internal void Clear() => _dict.Clear();

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.Collections.Generic.IEnumerator`1" /> that can be used to iterate through the collection.
        /// </returns>
        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return _dict.GetEnumerator();
        }

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>
        /// An <see cref="T:System.Collections.IEnumerator" /> object that can be used to iterate through the collection.
        /// </returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return _dict.GetEnumerator();
        }
    }
}
