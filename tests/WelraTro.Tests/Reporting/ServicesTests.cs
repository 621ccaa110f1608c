/*
 * Tests DataAccessFilterService and CompanyService against in-memory fakes. The fakes are a
 * list-backed repository, one object that is both the unit-of-work factory and its scope and
 * records each save, and a mediator that answers filter queries from the same repository. The
 * services write and read through the repository, so assertions inspect its list directly. The
 * company test also sets static DatabaseConfigurations resolvers, which stay set after the test
 * ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using WelraTro.DataAccess;
using WelraTro.Infrastructure.Mediator;
using WelraTro.Reporting;
using WelraTro.Reporting.Security;
using Xunit;

namespace WelraTro.Tests.Reporting
{
    public class ServicesTests
    {
        /// <summary>
        /// Every read ignores its arguments and returns all items, including the cross-customer,
        /// cross-tenant and cross-item reads.
        /// </summary>
        private sealed class MemoryRepository<T> : IRepository<T>, ICrossContextRead<T> where T : class
        {
            public readonly List<T> Items = new List<T>();
            public string GetStorageName() => typeof(T).Name;
            public void Create(object entity) => Items.Add((T)entity);
            IQueryable IRepository.Read() => Read();
            IQueryable IRepository.Read(bool noTracking) => Read();
            public void Update(object entity) { }
            public void Delete(object entity) => Items.Remove((T)entity);
            public void Create(T entity) => Items.Add(entity);
            /// <summary>
            /// Read hands out a copy of the list, so callers can delete items while iterating a
            /// result.
            /// </summary>
            public IQueryable<T> Read() => Items.ToList().AsQueryable();
            public IQueryable<T> Read(bool noTracking) => Read();
            public IQueryable<T> Read(bool noTracking, bool ignoreRepositoryFilters) => Read();
            public IQueryable<T> CrossCustomerRead(IEnumerable<Guid> customerIds, bool noTracking = true) => Read();
            public IQueryable<T> CrossTenantRead(IEnumerable<Guid> tenantIds, bool noTracking = true) => Read();
            public IQueryable<T> CrossOrgItemRead(IEnumerable<Guid> contextIds, bool noTracking = true) => Read();
            /// <summary>
            /// Entities are held by reference, so updates need no work.
            /// </summary>
            public void Update(T entity) { }
            public void Update(T entity, params Expression<Func<T, object>>[] properties) { }
            public void Delete(T entity) => Items.Remove(entity);
            /// <summary>
            /// Compiles the expression and applies it to the list, returning the number removed.
            /// The events, lock and batch options are ignored.
            /// </summary>
            public int BatchDelete(Expression<Func<T, bool>> predicate, bool raiseEvents = true, bool useTableLock = false, int batchSize = 4000) => Items.RemoveAll(new Predicate<T>(predicate.Compile()));
            public void Delete(Expression<Func<T, bool>> predicate) => BatchDelete(predicate);
            public T GetById(Expression<Func<T, bool>> matchFunc) => Read().FirstOrDefault(matchFunc);
            public Task<T> GetByIdAsync(Expression<Func<T, bool>> matchFunc, CancellationToken cancellationToken) => Task.FromResult(GetById(matchFunc));
            public bool Exists(Expression<Func<T, bool>> predicate) => Read().Any(predicate);
            public Task<bool> ExistsAsync(Expression<Func<T, bool>> predicate) => Task.FromResult(Exists(predicate));
        }

        /// <summary>
        /// Serves as both the factory and the scope it creates, so one instance sees every save.
        /// </summary>
        private sealed class Scopes : IUnitOfWorkScopeFactory, IUnitOfWorkScope
        {
            public readonly List<UnitOfWorkScopeOption> Saved = new List<UnitOfWorkScopeOption>();
            private UnitOfWorkScopeOption _option;
            /// <summary>
            /// Create remembers the joining option so the next SaveChanges can record it.
            /// CreateReadOnly leaves the remembered option unchanged.
            /// </summary>
            public IUnitOfWorkScope Create(UnitOfWorkScopeOption joiningOption = UnitOfWorkScopeOption.JoinExisting, object tag = null) { _option = joiningOption; return this; }
            public IUnitOfWorkScope CreateReadOnly(UnitOfWorkScopeOption joiningOption = UnitOfWorkScopeOption.JoinExisting, object tag = null) => this;
            public IDisposable SuppressAmbientContext() => this;
            /// <summary>
            /// Each save records the option of the most recent Create, which lets a test check how
            /// every saving scope was opened.
            /// </summary>
            public int SaveChanges() { Saved.Add(_option); return 1; }
            public Task<int> SaveChangesAsync() => Task.FromResult(SaveChanges());
            public Task<int> SaveChangesAsync(CancellationToken cancelToken) => SaveChangesAsync();
            public void RefreshEntitiesInParentScope(IEnumerable entities) { }
            public Task RefreshEntitiesInParentScopeAsync(IEnumerable entities) => Task.CompletedTask;
            public object Tag { get; set; }
            public bool IsNested => false;
            public IUnitOfWorkScope ParentScope => null;
            public void Dispose() { }
        }

        private sealed class FilterMediator : IMediator
        {
            private readonly MemoryRepository<DataAccessFilter> _repository;
            public FilterMediator(MemoryRepository<DataAccessFilter> repository) { _repository = repository; }
            public TResponse Send<TResponse>(IRequest<TResponse> message)
            {
                // Only GetDataAccessFiltersQuery is answered, and any other request fails this
                // cast.
                var query = (GetDataAccessFiltersQuery)message;
                object result = new GetDataAccessFiltersQueryResult
                {
                    DataAccessFilters = _repository.Items.Where(f => query.PrincipalIds.Contains(f.PrincipalId) && f.Company == query.CompanyCode).ToList()
                };
                // The result is typed as object first so it can be cast to the generic TResponse.
                return (TResponse)result;
            }
            public Task<TResponse> SendAsync<TResponse>(IRequest<TResponse> request) => Task.FromResult(Send(request));
            public Task<TResponse> SendAsync<TResponse>(IRequest<TResponse> request, CancellationToken cancellationToken) => SendAsync(request);
        }

        [Fact]
        public void DataAccessFiltersAreStoredFoundAndDeleted()
        {
            var repository = new MemoryRepository<DataAccessFilter>();
            var scopes = new Scopes();
            var service = new DataAccessFilterService(scopes, repository, new FilterMediator(repository));
            var user = Guid.NewGuid();
            // Only this filter belongs to the user; the second filter has another principal and
            // another integration.
            var filter = new DataAccessFilter { PrincipalId = user, Company = "C1", IntegrationName = "Erp", GroupName = "G", Filters = ExpressionInfoGroup.CreateFullAccess() };
            service.CreateFilter(filter);
            service.CreateFilter(new DataAccessFilter { PrincipalId = Guid.NewGuid(), Company = "C1", IntegrationName = "Other", GroupName = "G" });

            var found = service.GetFilters("Erp", "", "C1", user).Single();
            // The service is expected to return the stored instance, not a copy.
            Assert.Same(filter, found);
            // Assigning FiltersInternal to a new filter should keep the serialized value
            // unchanged.
            Assert.Equal(filter.FiltersInternal, new DataAccessFilter { FiltersInternal = filter.FiltersInternal }.FiltersInternal);

            // Deleting by ERP should remove the filter named Erp, so the match is expected to
            // ignore case.
            service.DeleteFiltersByIntegration("ERP");
            Assert.Equal("Other", repository.Items.Single().IntegrationName);
            // Every save made by the service is expected to run in a newly created scope.
            Assert.All(scopes.Saved, option => Assert.Equal(UnitOfWorkScopeOption.ForceCreateNew, option));
        }

        [Fact]
        public void CompaniesAreCreatedUpdatedAndFoundAcrossTenants()
        {
            var repository = new MemoryRepository<Company>();
            var scopes = new Scopes();
            var service = new CompanyService(scopes, repository);
            // These static settings give the Customer configuration one connection string and send
            // scope creation to the fake.
            DatabaseConfigurations.GetConfiguration("Customer").AddType<Company>().AllConnectionStringsResolver = () => new[] { "db1" };
            DatabaseConfigurations.UnitOfWorkScopeFactoryResolver = () => scopes;
            var tenantA = Guid.NewGuid();
            var tenantB = Guid.NewGuid();
            var existing = new Company { TenantId = tenantA, CompanyCode = "A1", CompanyName = "Alpha", IntegrationName = "Erp", SystemConnectionName = "S" };
            service.CreateCompany(existing);
            var fresh = new Company { TenantId = tenantB, CompanyCode = "B1", CompanyName = "Beta", IntegrationName = "Erp", SystemConnectionName = "S" };
            // Keeps the id set at construction, to show that the service replaces it when adding a
            // new company.
            var chosenId = fresh.Id;

            // The list mixes an already stored company with a new one. Only the new one should be
            // added, leaving two rows.
            service.CreateOrUpdateCompanies(new[] { existing, fresh });

            Assert.Equal(2, repository.Items.Count);
            Assert.NotEqual(chosenId, fresh.Id);
            // The integration name is matched without regard to case.
            Assert.Same(existing, service.GetCompanyByCode("ERP", "S", "A1"));
            // The search text BET is expected to match only Beta across both tenants.
            Assert.Equal(new[] { "Beta" }, service.GetAllCompanies(new[] { tenantA, tenantB }, "BET").Select(c => c.CompanyName));
            // Results are grouped by tenant id, and each company's Code is its CompanyCode.
            Assert.Equal("B1", service.GetCompaniesByTenantId(new[] { tenantB })[tenantB].Single().Code);
        }
    }
}
