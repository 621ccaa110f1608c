using System;
using System.Collections.Generic;
using System.Linq;
using WelraTro.Toolkit.Collections.Generic;

namespace WelraTro.Toolkit
{
    /// <summary>
    /// Key-Value map based on multiple item keys (non-order dependent)
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class CompositeKeyMap<T>
    {
        public CompositeKeyMap()
        {
            PermutateKeys = true;
        }
        /// <summary>
        /// Maps the hash of a partial key to every full key stored under it.
        /// </summary>
        private sealed class KeyDictionary : Dictionary<int, List<object[]>> { }
        private readonly KeyDictionary m_keyCache = new KeyDictionary();

        protected abstract T GetValue(int hash);
        protected abstract bool SetValue(int hash, T value, object userArgs); //return true if new
        protected abstract void RemoveValue(int hash);
        protected abstract void ClearValues();

        public bool PermutateKeys { get; set; }

        /// <summary>
        /// For each key non-NULL item, return a copy of key with a null in its place
        /// </summary>
        /// <param name="parts"></param>
        /// <returns></returns>
        private static IEnumerable<object[]> Permutate(object[] parts)
        {
            var q = new Queue<object[]>();
            var item = parts;
            int start = 0;
            do
            {
                // Each pass blanks fields from start on, so a key with three set fields yields
                // every subset with at least one field left.
                if (start < parts.Length)
                    for (int i = start++; i < item.Length; i++)
                    {
                        // Blanking a field means null for reference types and the default value
                        // for value types.
                        var nv = GetNullValue(item[i]);
                        if (!object.Equals(item[i], nv))
                        {
                            var newItem = (object[])item.Clone();
                            newItem[i] = nv;
                            // A key whose fields would all be blank is not queued, so an all-blank
                            // key is never indexed.
                            if (newItem.Any(c => !object.Equals(c, nv))) //if all the fields are empty, do not permutate
                            {
                                q.Enqueue(newItem);
                            }
                        }
                    }
                // Stops as soon as no more variants exist; an empty key yields nothing.
                if (q.Count == 0) yield break;
                item = q.Dequeue();
                yield return item;
            } while (q.Count > 0);
        }

        private static object GetNullValue(object val)
        {
            if (val == null) return null;
            var type = val.GetType();
            if (type.IsValueType)
            {
                return Activator.CreateInstance(type);
            }
            return null;
        }

        private static bool PartialMatch(object[] a, object[] b)
        {
            for (int i = 0; i < a.Length; i++)
            {
                // A null field in the removal key matches anything in that position.
                if (a[i] != null && !object.Equals(a[i], b[i]))
                    return false;
            }
            return true;
        }

        public IEnumerable<T> Find(ICompositeKey key)
        {
            // An exact hit wins; partial lookups run only when no value is stored for the full
            // key.
            int hashKey = Hash.GetCode(key.GetParts().GetValuesArray());
            var value = GetValue(hashKey);
            // A stored default value counts as missing, so for value types the default cannot be
            // found directly.
            if (value != null)
            {
                yield return value;
            }
            else if (PermutateKeys && m_keyCache.TryGetValue(hashKey, out var permKeys))
            {
                foreach (var rarePartsKey in permKeys)
                {
                    value = GetValue(Hash.GetCode(rarePartsKey));
                    if (value != null)
                    {
                        yield return value;
                    }
                }
            }
        }

        public void Set(ICompositeKey key, T value)
        {
            Set(key, value, null);
        }
        protected void Set(ICompositeKey key, T value, object userArgs) //flag, or anything needed in virtual methods
        {
            var rareParts = key.GetParts().GetValuesArray();
            //add mandatory key
            int hashKey = Hash.GetCode(rareParts);
            // Partial keys are indexed only for keys that are new, so replacing a value adds no
            // duplicate entries.
            if (SetValue(hashKey, value, userArgs) && PermutateKeys)
            {
                foreach (var partialKey in Permutate(rareParts))
                {
                    //add partial key
                    int hashPartialKey = Hash.GetCode(partialKey);
                    if (!m_keyCache.TryGetValue(hashPartialKey, out var partialKeys))
                    {
                        partialKeys = new List<object[]>();
                        m_keyCache.Add(hashPartialKey, partialKeys);
                    }
                    //add full key
                    partialKeys.Add(rareParts);
                }
            }
        }

        public void Remove(ICompositeKey key)
        {
            var parts = key.GetParts().GetValuesArray();
            var keysForRemoval = new List<int>();
            // The exact key is removed directly, as a key with one set field has no cache entry.
            RemoveValue(Hash.GetCode(parts));
            // Every listed full key matching the given parts is removed, so a partial key removes
            // all keys it covers.
            foreach (var item in m_keyCache)
            {
                var permKeys = item.Value;
                for (int i = permKeys.Count - 1; i >= 0; i--)
                {
                    if (PartialMatch(parts, permKeys[i]))
                    {
                        // Besides the exact key, only values reached through the cache are removed;
                        // a key stored while PermutateKeys was off is left unless given exactly.
                        RemoveValue(Hash.GetCode(permKeys[i]));
                        permKeys.RemoveAt(i);
                    }
                }
                if (permKeys.Count == 0) keysForRemoval.Add(item.Key);
            }

            foreach (var key2 in keysForRemoval)
            {
                m_keyCache.Remove(key2);
            }
        }

        public void Clear()
        {
            m_keyCache.Clear();
            ClearValues();
        }
    }
}
