/*
 * Groups a sequence into a dictionary keyed by what getId returns: GroupBy does the grouping and
 * ToDictionary materializes every group, so the result holds nothing lazy. Groups keep source
 * order, and a null id throws when it is added as a dictionary key.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelraTro.Toolkit
{
    public static class AggregateExtensions
    {
        public static IDictionary<TId, TItem[]> AggregateBy<TSource, TId, TItem>(this IEnumerable<TSource> source, Func<TSource, TId> getId, Func<TSource, TItem> getEntry)
        {
            return source.GroupBy(getId, getEntry).ToDictionary(kv => kv.Key, kv => kv.ToArray());
        }
        public static IDictionary<TId, TItem[]> AggregateManyBy<TSource, TId, TItem>(this IEnumerable<TSource> source, Func<TSource, TId> getId, Func<TSource, IEnumerable<TItem>> getEntries)
        {
            return source.GroupBy(getId, getEntries).ToDictionary(kv => kv.Key, kv => kv.SelectMany(i => i).ToArray());
        }
        /// <summary>
        /// Unlike the array variants, duplicate entries within one group collapse into a single set
        /// member.
        /// </summary>
        public static IDictionary<TId, HashSet<TItem>> HashBy<TSource, TId, TItem>(this IEnumerable<TSource> source, Func<TSource, TId> getId, Func<TSource, TItem> getEntry)
        {
            return source.GroupBy(getId, getEntry).ToDictionary(kv => kv.Key, kv => kv.ToHashSet());
        }
    }
}
