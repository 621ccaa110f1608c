/*
 * Checks server data access with in-memory repositories and small local scope and notifier
 * classes. It covers splitting SQL scripts into batches, a query that runs on each tenant database
 * and joins the results, the persistent cache with expiry and cleanup, cascading deletes driven by
 * after-delete notifications, and the maintenance request queue. Several tests set static
 * configuration on DatabaseConfigurations or RepositoryConfigurations, which is shared across the
 * whole test run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelraTro.Caching;
using WelraTro.DataAccess;
using WelraTro.Maintenance;
using WelraTro.UnitTests.DataAccess;
using Xunit;

namespace WelraTro.Tests.Server
{
    public class DataAccessTests
    {
        [Fact]
        public void ExecuteScriptRunsGoBatchesWithoutComments()
        {
            var db = new ScriptDatabase();
            // A line holding only GO, in any case and with surrounding spaces, ends a batch. A GO
            // inside a block comment or a string literal does not. Line and block comments are
            // dropped, text inside the string is kept, and the trailing empty batch executes
            // nothing.
            db.ExecuteScript("CREATE TABLE a (x int) -- first\r\nGO\r\n/* block\r\nGO\r\n*/ INSERT a VALUES ('--kept\r\ngo')\r\n  go  \r\nGO\r\n");
            Assert.Equal(new[] { "CREATE TABLE a (x int)", "INSERT a VALUES ('--kept\r\ngo')" }, db.Executed);
        }

        public class TenantRow
        {
            public int N { get; set; }
        }

        /// <summary>
        /// Records the tag passed to CreateReadOnly so the query's source delegate can pick the
        /// rows of the database being read; every other member throws, so any other use by the
        /// query fails the test.
        /// </summary>
        private class TagScopeFactory : IUnitOfWorkScopeFactory
        {
            public string Tag;
            public IUnitOfWorkScope Create(UnitOfWorkScopeOption joiningOption = UnitOfWorkScopeOption.JoinExisting, object tag = null) => throw new NotSupportedException();
            public IUnitOfWorkScope CreateReadOnly(UnitOfWorkScopeOption joiningOption = UnitOfWorkScopeOption.JoinExisting, object tag = null)
            {
                Tag = (string)tag;
                return new DummyUnitOfWorkScope();
            }
            public IDisposable SuppressAmbientContext() => throw new NotSupportedException();
        }

        [Fact]
        public void CrossTenantQueryRunsOnEveryDatabase()
        {
            var rows = new Dictionary<string, TenantRow[]>
            {
                ["a"] = new[] { new TenantRow { N = 1 }, new TenantRow { N = 2 }, new TenantRow { N = 3 } },
                ["b"] = new[] { new TenantRow { N = 5 }, new TenantRow { N = 0 } }
            };
            var factory = new TagScopeFactory();
            // AddType registers TenantRow with this configuration, and the resolver names the two
            // databases, a and b, that the query visits.
            DatabaseConfigurations.GetConfiguration("CrossTenantTest").AddType<TenantRow>().AllConnectionStringsResolver = () => new[] { "a", "b" };
            DatabaseConfigurations.UnitOfWorkScopeFactoryResolver = () => factory;

            var query = new CrossTenantQuery<TenantRow>(() => rows[factory.Tag].AsQueryable());

            // Results keep database order: a gives 2 and 3, then b gives 5.
            Assert.Equal(new[] { 2, 3, 5 }, query.Where(r => r.N > 1).Select(r => r.N).ToList());
            // Count adds the per-database counts, 2 + 1 = 3; First returns 5 from b because a has
            // nothing above 3; Any finds the 0, which exists only in b.
            Assert.Equal((3, 5, true), (query.Count(r => r.N > 1), query.First(r => r.N > 3).N, query.Any(r => r.N == 0)));
        }

        [Fact]
        public void PersistentCacheServesGetOrAddAndCleanUp()
        {
            var repository = new MemoryRepository<PersistentCache>();
            ICache cache = new PersistentCacheProvider(repository, new DummyUnitOfWorkScopeFactory());
            // The key is built from the owner's type name and the parts joined by '+';
            // CleanUp(this) later removes the keys under that owner and leaves Other:x.
            var key = cache.GetCacheKey(this, "a", "b");
            var calls = 0;

            // The first Get stores 42 from its factory; the second finds the stored 42 and never
            // runs its own factory, so calls stays 1.
            Assert.Equal(42, cache.Get(key, () => { calls++; return 42; }));
            Assert.Equal(42, cache.Get(key, () => { calls++; return 0; }));
            cache.Set("Other:x", new[] { "p", "q" });

            Assert.Equal("DataAccessTests:a+b", key);
            Assert.Equal(1, calls);
            Assert.Equal(new[] { "p", "q" }, cache.Get<string[]>("Other:x"));
            cache.CleanUp(this);
            Assert.Equal(new[] { "Other:x" }, cache.GetKeys());
        }

        [Fact]
        public void ExpiredPersistentCacheItemIsAbsentAndRefreshed()
        {
            ICache cache = new PersistentCacheProvider(new MemoryRepository<PersistentCache>(), new DummyUnitOfWorkScopeFactory());
            // An expiry one second in the past stores an item that is already expired: Contains is
            // false, a plain Get throws, and a Get with a factory stores 2 for later reads.
            cache.Set("k", 1, DateTime.Now.AddSeconds(-1));

            Assert.False(cache.Contains("k"));
            Assert.Throws<PersistentCacheItemExpiredException>(() => cache.Get("k"));
            Assert.Equal(2, cache.Get("k", () => 2));
            Assert.Equal(2, cache.Get("k"));
        }

        public class TreeNode
        {
            public int Id { get; set; }
            public int? ParentId { get; set; }
        }

        /// <summary>
        /// Keeps plain listeners in a list and calls each one on RaiseNotification. Every other
        /// member throws, so the cascading delete can only work if its handler arrives through the
        /// two-argument AddListener.
        /// </summary>
        private class DeleteNotifier : WelraTro.Events.ILocalNotifier<WelraTro.Events.AfterDeleteNotification<TreeNode>>
        {
            private readonly List<Action<WelraTro.Events.AfterDeleteNotification<TreeNode>, IDictionary<string, object>>> _listeners = new List<Action<WelraTro.Events.AfterDeleteNotification<TreeNode>, IDictionary<string, object>>>();
            public void AddListener(Action<WelraTro.Events.AfterDeleteNotification<TreeNode>, IDictionary<string, object>> handleCallback) => _listeners.Add(handleCallback);
            public void RaiseNotification(WelraTro.Events.AfterDeleteNotification<TreeNode> notification, IDictionary<string, object> arguments) => _listeners.ForEach(l => l(notification, arguments));
            public void AddListener(Action<WelraTro.Events.AfterDeleteNotification<TreeNode>, IDictionary<string, object>, global::Autofac.ILifetimeScope> handleCallback) => throw new NotSupportedException();
            public void AddAsyncListener(Func<WelraTro.Events.AfterDeleteNotification<TreeNode>, IDictionary<string, object>, System.Threading.Tasks.Task> handleCallback) => throw new NotSupportedException();
            public void RemoveListener(Action<WelraTro.Events.AfterDeleteNotification<TreeNode>, IDictionary<string, object>> handleCallback) => throw new NotSupportedException();
            public void RemoveAsyncListener(Func<WelraTro.Events.AfterDeleteNotification<TreeNode>, IDictionary<string, object>, System.Threading.Tasks.Task> handleCallback) => throw new NotSupportedException();
            public void AddListener(Action<object, IDictionary<string, object>> handleCallback) => throw new NotSupportedException();
            public void AddAsyncListener(Func<object, IDictionary<string, object>, System.Threading.Tasks.Task> handleCallback) => throw new NotSupportedException();
            public void RemoveListener(Action<object, IDictionary<string, object>> handleCallback) => throw new NotSupportedException();
            public void RemoveAsyncListener(Func<object, IDictionary<string, object>, System.Threading.Tasks.Task> handleCallback) => throw new NotSupportedException();
            public void RaiseNotification(object notification, IDictionary<string, object> arguments) => throw new NotSupportedException();
            public bool HasListeners() => _listeners.Count > 0;
        }

        [Fact]
        public void CascadingDeleteOfATreeNodeDeletesItsChildrenOnly()
        {
            var repository = new MemoryRepository<TreeNode>();
            // Node 1 has children 2 and 3, and node 4 is a child of 2.
            repository.Rows.AddRange(new[] { new TreeNode { Id = 1 }, new TreeNode { Id = 2, ParentId = 1 }, new TreeNode { Id = 3, ParentId = 1 }, new TreeNode { Id = 4, ParentId = 2 } });
            var notifier = new DeleteNotifier();
            var builder = new global::Autofac.ContainerBuilder();
            global::Autofac.RegistrationExtensions.RegisterInstance(builder, repository).As<IRepository<TreeNode>>();
            global::Autofac.RegistrationExtensions.RegisterInstance(builder, notifier).As<WelraTro.Events.ILocalNotifier<WelraTro.Events.AfterDeleteNotification<TreeNode>>>();
            var container = builder.Build();
            RepositoryConfigurations.Configure(() => container);
            // The container supplies the repository and notifier registered above; the rule links
            // a deleted parent to every child whose ParentId matches its Id.
            RepositoryConfigurations.AddCascadingDelete<TreeNode, TreeNode>((parent, child) => child.ParentId == parent.Id);

            // Node 2 is deleted directly, and raising its after-delete notification by hand makes
            // the rule remove its child 4; nodes 1 and 3 remain.
            var deleted = repository.Rows[1];
            repository.Delete(deleted);
            notifier.RaiseNotification(new WelraTro.Events.AfterDeleteNotification<TreeNode>(deleted, null), new Dictionary<string, object>());

            Assert.Equal(new[] { 1, 3 }, repository.Rows.Select(r => r.Id));
        }

        public class CleanupRequest
        {
            public string Table { get; set; }
        }

        [Fact]
        public void MaintenanceServiceQueuesTypedRequests()
        {
            var repository = new MemoryRepository<MaintenanceItem>();
            var service = new MaintenanceService(repository, new DummyUnitOfWorkScopeFactory());

            service.AddRequests(new[] { new CleanupRequest { Table = "A" }, new CleanupRequest { Table = "B" } });
            service.AddRequests(new CleanupRequest[0]);
            // Each request is stored as a MaintenanceItem whose Type starts with the request
            // type's full name, which is what this filter relies on; the empty batch adds nothing.
            var items = service.GetAllRequests(i => i.Type.StartsWith(typeof(CleanupRequest).FullName)).ToList();
            // Deleting the first item by Id leaves only B, and GetRequestData restores the stored
            // request object.
            service.DeleteRequestById(items[0].Id);

            Assert.Equal(new[] { "A", "B" }, items.Select(i => i.GetRequestData<CleanupRequest>().Table));
            Assert.Equal("B", repository.Rows.Single().GetRequestData<CleanupRequest>().Table);
        }
    }
}
