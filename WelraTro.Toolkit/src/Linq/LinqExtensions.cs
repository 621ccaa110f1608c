/*
 * Builds, at run time, a projection that copies only the named properties from each source item
 * into a new TResult, and adds DistinctBy over queryables. DynamicSelectGenerator turns a
 * comma-separated string or an array of names into an expression tree of the form i => new TResult
 * { P = i.P, ... }, compiles it to a delegate and passes it to Select. Because a delegate rather
 * than an expression is passed, Enumerable.Select is chosen, so the source is enumerated and
 * projected in memory instead of being translated by the query provider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace WelraTro.Toolkit.Linq
{
    public static class LinqExtensions
    {
        /// <summary>
        /// With TResult equal to T, properties that are not named keep their default values in the
        /// new objects.
        /// </summary>
        public static IEnumerable<T> SelectDynamic<T>(this IQueryable<T> source, string[] properties)
        {
            return source.Select(DynamicSelectGenerator<T, T>(properties));
        }

        public static IEnumerable<T> SelectDynamic<T>(this IQueryable<T> source, string properties)
        {
            return source.Select(DynamicSelectGenerator<T, T>(properties));
        }

        public static IEnumerable<TResult> SelectDynamic<TSource, TResult>(this IQueryable<TSource> source, string[] properties)
        {
            return source.Select(DynamicSelectGenerator<TSource, TResult>(properties));
        }

        public static IEnumerable<TResult> SelectDynamic<TSource, TResult>(this IQueryable<TSource> source, string properties)
        {
            return source.Select(DynamicSelectGenerator<TSource, TResult>(properties));
        }

        /// <summary>
        /// Keeps the first element for each key in source order; as an iterator it runs lazily and
        /// enumerates the whole source in memory.
        /// </summary>
        public static IEnumerable<TSource> DistinctBy<TSource, TKey>(this IQueryable<TSource> source, Func<TSource, TKey> keySelector)
        {
            var seenKeys = new HashSet<TKey>();
            foreach (TSource element in source)
            {
                if (seenKeys.Add(keySelector(element)))
                {
                    yield return element;
                }
            }
        }
        #region Methods

        private static Func<TSource, TResult> DynamicSelectGenerator<TSource, TResult>(string propertyNames)
        {
            // Names are split on commas and trimmed later, so "Id, Name" selects Id and Name.
            return DynamicSelectGenerator<TSource, TResult>(propertyNames.Split(','));
        }

        private static Func<TSource, TResult> DynamicSelectGenerator<TSource, TResult>(params string[] propertyNames)
        {
            var sourceEntityType = typeof(TSource);
            var resultEntityType = typeof(TResult);

            // input parameter "i"
            var xParameter = Expression.Parameter(sourceEntityType, "i");

            // new statement "new Data()"
            var xNew = Expression.New(resultEntityType);

            // create initializers
            var bindings = propertyNames
                .Select(i => i.Trim())
                .Select(i =>
                {
                    // property "Field1"
                    var sourceProperty = sourceEntityType.GetProperty(
                        i,
                        BindingFlags.Static
                            | BindingFlags.Public
                            | BindingFlags.NonPublic
                            | BindingFlags.Instance);
                    // The same name is looked up on both types, so each name must match a property
                    // on both, and Expression.New needs TResult to have a parameterless
                    // constructor.
                    var resultProperty = resultEntityType.GetProperty(
                        i,
                        BindingFlags.Static
                            | BindingFlags.Public
                            | BindingFlags.NonPublic
                            | BindingFlags.Instance);
                    
                    // original value "i.Field1"
                    var xOriginal = Expression.Property(xParameter, sourceProperty);

                    // set value "Field1 = i.Field1"
                    return Expression.Bind(resultProperty, xOriginal);
                });

            // initialization "new Data { Field1 = i.Field1, Field2 = i.Field2 }"
            var xInit = Expression.MemberInit(xNew, bindings);

            // expression "i => new Data { Field1 = i.Field1, Field2 = i.Field2 }"
            var lambda = Expression.Lambda<Func<TSource, TResult>>(xInit, xParameter);
            // Compiled on every call, so building and compiling the tree is paid each time
            // SelectDynamic runs.
            var result = lambda.Compile();
            return result;
        }

        #endregion
    }
}
