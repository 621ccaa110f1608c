using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace WelraTro.Toolkit
{
    public static class DictionaryUtils
    {
        /// <summary>
        /// Writes each entry as key, keyValueSeparator, value and pairSeparator, then cuts the
        /// final pairSeparator: entries a=1 and b=2 give "a=1;b=2" with the defaults, and an empty
        /// dictionary gives "".
        /// </summary>
        public static string Join(this IDictionary dictionary, string pairSeparator = ";", string keyValueSeparator = "=")
        {
            var sb = new StringBuilder(dictionary.Count * 19);
            foreach (DictionaryEntry item in dictionary)
            {
                sb.Append(item.Key).Append(keyValueSeparator).Append(item.Value).Append(pairSeparator);
            }
            if (sb.Length >= pairSeparator.Length)
            {
                sb.Remove(sb.Length - pairSeparator.Length, pairSeparator.Length);
            }
            return sb.ToString();
        }
        /// <summary>
        /// Despite the name, a missing key is filled by calling factory and storing its result, so
        /// the dictionary changes; the other overload only returns defaultValue.
        /// </summary>
        public static TValue GetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, Func<TValue> factory)
        {
            if (!dictionary.TryGetValue(key, out var value))
            {
                value = factory();
                dictionary[key] = value;
            }
            return value;
        }
        public static TValue GetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue = default)
        {
            if (!dictionary.TryGetValue(key, out var value))
            {
                return defaultValue;
            }
            return value;
        }
    }
}
