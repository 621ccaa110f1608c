/*
 * Adds helpers to IRepository for reading across tenants and databases. CrossContextRead wraps an
 * unfiltered read in a CrossTenantQuery. ForAll runs a callback's query against every connection
 * string configured for the entity type, either one database at a time or in parallel. Both paths
 * switch off the tenant filter and open a new unit-of-work scope per connection string before
 * calling repository.Read. Exists combines any number of predicates into a single Any query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace WelraTro.DataAccess
{
    public static class RepositoryExtensions
    {
        /// <summary>
        /// Disables tenant filter to enable query across tenants
        /// </summary>
        /// <returns></returns>
        public static IQueryable<T> CrossContextRead<T>(this IRepository<T> repository) where T : class
        {
            // Only repositories that also implement ICrossContextRead qualify, and any other
            // repository throws ArgumentException. The Read call is wrapped in a delegate, so it
            // is made later by CrossTenantQuery.
            if (!(repository is ICrossContextRead<T> crossContextRepository))
                throw new ArgumentException("repository does not support cross context queries");
            return new CrossTenantQuery<T>(() => crossContextRepository.Read(false, true));
        }

        /// <summary>
        /// Executes the given query on all database available
        /// </summary>
        public static IEnumerable<TResult> ForAll<TSource, TResult>(this IRepository<TSource> repository, Func<IQueryable<TSource>, IEnumerable<TResult>> callback, bool executeAsync = true)
            where TSource : class
        {
            // True picks the parallel path, which runs at once and returns a finished list. False
            // picks the sequential iterator, which does no work until it is enumerated.
            return executeAsync
                ? ForAllAsync(repository, callback)
                : ForAll(repository, callback);
        }

        private static IEnumerable<TResult> ForAll<TSource, TResult>(this IRepository<TSource> repository, Func<IQueryable<TSource>, IEnumerable<TResult>> callback)
            where TSource : class
        {
            // This is an iterator, so this lookup and everything after it run only when the caller
            // starts enumerating.
            var allConnectionStrings = DatabaseConfigurations.GetConfigurationForType<TSource>().AllConnectionStringsResolver();

            // The filter scope and each database scope stay open across yields, until the caller
            // moves past that database or disposes the enumerator.
            using (new TenantDisableFilterScope())
            {
                foreach (var connectionstring in allConnectionStrings)
                {
                    using (DatabaseConfigurations.UnitOfWorkScopeFactoryResolver().Create(UnitOfWorkScopeOption.ForceCreateNew, connectionstring))
                    {
                        // Items are yielded while this connection string's scope is still open, so
                        // a lazy callback result is read against that database.
                        var partialResult = callback(repository.Read());

                        foreach (var item in partialResult)
                        {
                            yield return item;
                        }
                    }
                }
            }
        }

        private static IEnumerable<TResult> ForAllAsync<TSource, TResult>(this IRepository<TSource> repository, Func<IQueryable<TSource>, IEnumerable<TResult>> callback)
            where TSource : class
        {
            var allConnectionStrings = DatabaseConfigurations.GetConfigurationForType<TSource>().AllConnectionStringsResolver();

            var lockObject = new object();
            var allResults = new List<TResult>();

            // Each worker starts with a null local result, and its body gets one connection string
            // per call.
            System.Threading.Tasks.Parallel.ForEach(
                allConnectionStrings,
                () => (IEnumerable<TResult>)null,
                (connectionstring, loopState, initialValue) =>
                    {
                        // Each iteration opens and closes its own filter scope and unit-of-work
                        // scope around its single connection string.
                        using (new TenantDisableFilterScope())
                        {
                            using (DatabaseConfigurations.UnitOfWorkScopeFactoryResolver().Create(UnitOfWorkScopeOption.ForceCreateNew, connectionstring))
                            {
                                var partialResult = callback(repository.Read());
                                // A worker keeps its first result as returned, and each later
                                // result is appended with Concat and turned into a list.
                                return initialValue == null ? partialResult : initialValue.Concat(partialResult).ToList();
                            }
                        }
                    },
                partialResult =>
                    {
                        // A worker that handled no connection string still holds null, so it adds
                        // nothing.
                        if (partialResult == null)
                            return;

                        // Several workers can run this final step at the same time, so the lock
                        // guards the shared list.
                        lock (lockObject)
                        {
                            allResults.AddRange(partialResult);
                        }
                    });

            return allResults;
        }

        /// <summary>
        /// Returns True if at least one instance of type T matches all given predicates
        /// </summary>
        public static bool Exists<T>(this IRepository<T> repository, params Expression<Func<T, bool>>[] predicates) where T : class
        {
            var query = repository.Read();
            foreach (var predicate in predicates)
            {
                query = query.Where(predicate);
            }
            // With no predicates this is true whenever any row exists. Each predicate adds another
            // Where, so all of them must hold.
            return query.Any();
        }
    }
}
