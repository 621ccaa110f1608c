/*
 * Runs a callback inside a unit-of-work scope from the factory and disposes the scope when the
 * method ends. The joining option defaults to JoinExisting. The write variants run the callback
 * and then save, while the read-only variants only run the callback.
 */
using System;
using System.Threading.Tasks;

namespace WelraTro.DataAccess
{
    public static class UnitOfWorkScopeFactoryExtensions
    {
        public static int CreateAndSaveChanges(this IUnitOfWorkScopeFactory scopeFactory, Action action, UnitOfWorkScopeOption joiningOption = UnitOfWorkScopeOption.JoinExisting)
        {
            using var scope = scopeFactory.Create(joiningOption);
            action();
            // Saving happens only if action returns normally. An exception skips SaveChanges, and
            // the scope is still disposed.
            return scope.SaveChanges();
        }

        public static async Task<T> CreateAndSaveChangesAsync<T>(this IUnitOfWorkScopeFactory scopeFactory, Func<Task<T>> callback, UnitOfWorkScopeOption joiningOption = UnitOfWorkScopeOption.JoinExisting)
        {
            using var scope = scopeFactory.Create(joiningOption);
            // The scope stays open across the await, so the callback's work and SaveChangesAsync
            // both run inside it.
            var result = await callback.Invoke();
            await scope.SaveChangesAsync();
            return result;
        }

        public static T CreateReadOnly<T>(this IUnitOfWorkScopeFactory scopeFactory, Func<T> callback, UnitOfWorkScopeOption joiningOption = UnitOfWorkScopeOption.JoinExisting)
        {
            using var scope = scopeFactory.CreateReadOnly(joiningOption);
            return callback();
        }

        public static async Task<T> CreateReadOnlyAsync<T>(this IUnitOfWorkScopeFactory scopeFactory, Func<Task<T>> callback, UnitOfWorkScopeOption joiningOption = UnitOfWorkScopeOption.JoinExisting)
        {
            using var scope = scopeFactory.CreateReadOnly(joiningOption);
            // Awaiting here, rather than returning the task, keeps the read-only scope open until
            // the callback's task completes.
            return await callback();
        }
    }
}
