using System.Collections.Generic;
using System.Text;

namespace WelraTro.Toolkit.Collections.Generic
{
    public static class KeyValuePairExtensions
    {
        /// <summary>
        /// Converts a sequence of <see cref="KeyValuePair{TKey,TValue}"/> items into a string of name-value pairs.
        /// </summary>
        /// <typeparam name="TKey">The key value type.</typeparam>
        /// <typeparam name="TValue">The data value type.</typeparam>
        /// <param name="items">The source <see cref="IEnumerable{T}"/> of <see cref="KeyValuePair{TKey,TValue}"/> items.</param>
        /// <param name="itemSeparator">A <see cref="char"/> that will be inserted between each item.</param>
        /// <param name="keyValueSeparator">A <see cref="char"/> that will be inserted between the key and the value.</param>
        /// <returns>A <see cref="string"/> containing the converted data.</returns>
        public static string ToString<TKey, TValue>(this IEnumerable<KeyValuePair<TKey, TValue>> items, char itemSeparator = ',', char keyValueSeparator = '=')
        {
            var sb = new StringBuilder();
            foreach (var item in items)
            {
                // A separator is appended after every pair, and the trailing one is removed below.
                // For example, {a=1, b=2} gives "a=1,b=2".
                sb.Append(item.Key).Append(keyValueSeparator).Append(item.Value).Append(itemSeparator);
            }

            // An empty sequence leaves the builder empty, so the result is "".
            if (sb.Length > 0)
                sb.Length--;

            return sb.ToString();
        }
    }
}
