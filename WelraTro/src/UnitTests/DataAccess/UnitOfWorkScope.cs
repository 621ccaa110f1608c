/*
 * Provides a unit-of-work scope and factory that do nothing, so tests can use the interfaces
 * without a database. Every factory method ignores its options, isolation level and tag, and
 * returns a new scope. A new scope starts with IsNested false, no parent and a null tag. Its saves
 * report zero changed entities, and its refresh and dispose calls return at once.
 */
using System;
using System.Collections;
using System.Data;
using System.Threading;
using System.Threading.Tasks;
using WelraTro.DataAccess;

namespace WelraTro.UnitTests.DataAccess
{
    /// <summary>
    /// A dummy unit of work scope implementation that can be used for unit testing and proof-of-concepts 
    /// </summary>
    public class DummyUnitOfWorkScope : IUnitOfWorkScope
    {
        public object Tag { get; set; }
        public bool IsNested { get; protected set; }
        public IUnitOfWorkScope ParentScope { get; }

        public DummyUnitOfWorkScope()
        {
            IsNested = false;
            ParentScope = null;
            Tag = null;
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Zero means no entities were written, so any test that checks a saved count will see 0.
        /// </summary>
        public int SaveChanges()
        {
            return 0;
        }

        public Task<int> SaveChangesAsync()
        {
            return Task.FromResult(0);
        }

        public Task<int> SaveChangesAsync(CancellationToken cancelToken)
        {
            return Task.FromResult(0);
        }

        public void RefreshEntitiesInParentScope(IEnumerable entities)
        {
        }

        public Task RefreshEntitiesInParentScopeAsync(IEnumerable entities)
        {
            return Task.CompletedTask;
        }
    }

    public class DummyUnitOfWorkScopeFactory : IUnitOfWorkScopeFactory
    {
        public IUnitOfWorkScope Create(UnitOfWorkScopeOption joiningOption = UnitOfWorkScopeOption.JoinExisting, object tag = null)
        {
            return new DummyUnitOfWorkScope();
        }

        public IUnitOfWorkScope CreateReadOnly(UnitOfWorkScopeOption joiningOption = UnitOfWorkScopeOption.JoinExisting, object tag = null)
        {
            return new DummyUnitOfWorkScope();
        }

        public IUnitOfWorkScope CreateWithTransaction(IsolationLevel isolationLevel, object tag = null)
        {
            return new DummyUnitOfWorkScope();
        }

        public IUnitOfWorkScope CreateReadOnlyWithTransaction(IsolationLevel isolationLevel, object tag = null)
        {
            return new DummyUnitOfWorkScope();
        }

        /// <summary>
        /// Returns a dummy scope as the disposable, so disposing it to restore the ambient context
        /// does nothing.
        /// </summary>
        public IDisposable SuppressAmbientContext()
        {
            return new DummyUnitOfWorkScope();
        }
    }
}
