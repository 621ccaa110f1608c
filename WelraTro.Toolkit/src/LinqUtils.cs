using System.Collections.Generic;
using System.Linq;
using System;

namespace WelraTro.Toolkit
{
    /// <summary>
    /// Linq Utilities
    /// </summary>
    public static class LinqUtils
    {
        /// <summary>
        /// Enumerates flags.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source">The source.</param>
        /// <returns></returns>
        public static IEnumerable<T> EnumFlags<T>(this Enum source) where T : struct
        {
            if (!typeof (T).IsEnum)
            {
                throw new ArgumentException("Source must be Enum.");
            }

            // Values are filtered as Enum so HasFlag can be used, then converted back to T; a zero
            // member is skipped because HasFlag is true for zero on any source.
            return
                Enum.GetValues(typeof (T)).Cast<Enum>().Where(
                    v => source.HasFlag(v) && Convert.ToInt32(v) != 0).Select(v => (T) Enum.ToObject(typeof (T), v));
        }

        /// <summary>
        /// Memoizes a function.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="TResult"></typeparam>
        /// <param name="func">The fucntion to memoize.</param>
        /// <returns></returns>
        public static Func<T, TResult> Memoize<T, TResult>(this Func<T, TResult> func)
        {
            // The cache lives in the closure, so each call to Memoize gets its own map; a plain
            // Dictionary, so the returned function must not be called from several threads at
            // once.
            var map = new Dictionary<T, TResult>();
            return key =>
            {
                TResult value;
                if (!map.TryGetValue(key, out value))
                {
                    value = func(key);
                    // A null key throws here, and a throwing func caches nothing, so the next call
                    // tries again.
                    map.Add(key, value);
                }
                return value;
            };
        }

        /// <summary>
        /// Allow to use the object and then automatically dispose afterwards.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static IEnumerable<T> Use<T>(this T obj) where T : IDisposable
        {
            // Dispose runs in finally when the enumeration finishes or its enumerator is disposed,
            // as a foreach over the single item does.
            try
            {
                yield return obj;
            }
            finally
            {
                if (obj != null)
                {
                    obj.Dispose();
                }
            }
        }

        /// <summary>
        /// Memoizes a function
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="func"></param>
        /// <returns></returns>
        public static Func<T> Memoize<T>(this Func<T> func)
        {
            T value = default(T);
            bool hasValue = false;
            return () =>
            {
                // The flag rather than a default check lets a default or null result still count
                // as computed.
                if (!hasValue)
                {
                    value = func();
                    hasValue = true;
                }
                return value;
            };
        }
    }
}
