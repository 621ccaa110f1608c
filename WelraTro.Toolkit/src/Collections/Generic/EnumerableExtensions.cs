/*
 * Extension methods over sequences, dictionaries, sets and stacks: distinct by key, index lookup,
 * tree walks over a lookup, chunking, and bulk add or remove. DistinctBy, SubTree, GetChunks and
 * AsEnumerable return lazy sequences that do nothing until enumerated, while the rest act at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace WelraTro.Toolkit.Collections.Generic
{
    public static class EnumerableExtensions
    {
        public static bool IsNullOrEmpty(this IEnumerable list)
        {
            return ArrayUtils.IsNullOrEmpty(list);
        }

        public static IEnumerable<TSource> DistinctBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            // The first element for each key is kept, in source order. HashSet.Add returns false
            // for a key already seen, and Where then drops that element.
            var seenKeys = new HashSet<TKey>();
            return source.Where(element => seenKeys.Add(keySelector(element)));
        }

        public static IEnumerable<TSource> Distinct<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            return source.DistinctBy(keySelector);
        }

        public static int IndexOf<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            int index = 0;
            foreach (T item in source)
            {
                if (predicate(item))
                    return index;
                index++;
            }
            return -1;
        }

        public static IEnumerable<T> AsEnumerable<T>(this IEnumerable source)
        {
            return source.Cast<T>();
        }

        public static object[] GetValuesArray(this IEnumerable<INameValueItem> items)
        {
            return items.Select(item => item.Value).ToArray();
        }

        /// <summary>
        /// Enumerating a stack yields the top first, so reversing restores push order. A stack with
        /// 1 pushed and then 2 enumerates as 2, 1, is rebuilt by pushing 1 and then 2, and keeps 2
        /// on top.
        /// </summary>
        public static Stack<T> Clone<T>(this Stack<T> stack)
        {
            return new Stack<T>(stack.Reverse());
        }

        /// <summary>
        /// The walk is depth-first, with each parent before its children. A lookup returns an empty
        /// group for an unknown key, which ends the recursion at leaves, and the parent-child data
        /// must contain no cycle.
        /// </summary>
        public static IEnumerable<T> SubTree<T>(this ILookup<T, T> childrenByParent, T root)
        {
            yield return root;
            foreach (T child in childrenByParent[root])
                foreach (T item in childrenByParent.SubTree(child))
                    yield return item;
        }

        public static void AddRange<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, IEnumerable<KeyValuePair<TKey, TValue>> items)
        {
            // Dictionary.Add throws on a duplicate key, and the items added before it stay added.
            foreach (var item in items)
                dictionary.Add(item.Key, item.Value);
        }

        public static void RemoveAll<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, Func<KeyValuePair<TKey, TValue>, bool> predicate)
        {
            // ToList takes a snapshot of the matches first, because removing entries while
            // enumerating a dictionary would throw.
            foreach (var item in dictionary.Where(predicate).ToList())
                dictionary.Remove(item.Key);
        }

        public static void AddRange<T>(this ISet<T> set, IEnumerable<T> items)
        {
            set.UnionWith(items);
        }

        public static void RemoveAll<T>(this ISet<T> set, IEnumerable<T> items)
        {
            set.ExceptWith(items);
        }

        public static IEnumerable<IList<T>> GetChunks<T>(this IList<T> source, int size)
        {
            // Ten items with size 4 give chunks of 4, 4 and 2. Size must be positive.
            for (int i = 0; i < source.Count; i += size)
                yield return source.Skip(i).Take(size).ToList();
        }

        public static T AfterOrDefault<T>(this IEnumerable<T> source, T item)
        {
            // For [a, b, c], b gives c, while c or an absent item gives default.
            return source.SkipWhile(x => !Equals(x, item)).Skip(1).FirstOrDefault();
        }

        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
                action(item);
        }
    }
}
