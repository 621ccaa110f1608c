/*
 * Stores per-user data access filters and manages them. A DataAccessFilter row is keyed by tenant
 * and id. It ties a principal to a system connection, an integration and a company, with a group
 * name and an expression group persisted as XML text. DataAccessFilterService reads the filters of
 * one principal through a mediator query and creates or deletes them through the repository. Each
 * write is wrapped in CreateAndSaveChanges, and deletes can target one id, a set of principals, a
 * company on a connection, a whole connection or an integration.
 */
using WelraTro.DataAccess;
using WelraTro.Infrastructure.Mediator;
using WelraTro.Toolkit;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics;
using System.Linq;

namespace WelraTro.Reporting.Security
{
    [DebuggerDisplay("PrincipalId={PrincipalId} IntegrationName={IntegrationName} SystemConnectionName={SystemConnectionName} Company={Company}")]
    public class DataAccessFilter : ITenantEntity {
        [Key]
        [Column(Order = 1)]
        public Guid TenantId { get; set; }

        [Key]
        [Column(Order = 2)]
        public Guid Id { get; set; }

        /// <summary>
        /// User id this filter is assigned to
        /// </summary>
        [Required]
        public Guid PrincipalId { get; set; }

        public string SystemConnectionName { get; set; }

        public string IntegrationName { get; set; }

        public string Company { get; set; }

        public string CompanyDescription { get; set; }

        [Required]
        public string GroupName { get; set; }

        /// <summary>
        /// The "Filters" column round-trips through this property: reading it serializes Filters to
        /// XML, and writing it replaces Filters with a newly deserialized group. The stored text
        /// and the object therefore stay in step.
        /// </summary>
        [Required]
        [Column("Filters")]
        public string FiltersInternal
        {
            get => XmlUtils.SerializeToString(Filters);
            set => Filters = XmlUtils.DeserializeFromString<ExpressionInfoGroup>(value);
        }

        [NotMapped]
        public ExpressionInfoGroup Filters { get; set; }

        /// <summary>
        /// Each new instance gets a fresh random Id, and SystemConnectionName starts as an empty
        /// string rather than null.
        /// </summary>
        public DataAccessFilter()
        {
            Id = Guid.NewGuid();
            SystemConnectionName = string.Empty;
        }
    }

    public class DataAccessFilterService : IDataAccessFilterService {
        private readonly IRepository<DataAccessFilter> _dataAccessFilterRepository;
        private readonly IMediator _mediator;
        private readonly IUnitOfWorkScopeFactory _scopeFactory;

        public DataAccessFilterService(IUnitOfWorkScopeFactory scopeFactory, IRepository<DataAccessFilter> dataAccessFilterRepository, IMediator mediator)
        {
            _scopeFactory = scopeFactory;
            _dataAccessFilterRepository = dataAccessFilterRepository;
            _mediator = mediator;
        }

        /// <summary>
        /// Queries for a single principal and leaves TenantIds at its empty default, which that
        /// query documents as meaning the current context tenant.
        /// </summary>
        public IEnumerable<DataAccessFilter> GetFilters(string integrationName, string connectionName, string companyCode, Guid principalId)
        {
            return _mediator.Send(new GetDataAccessFiltersQuery
            {
                CompanyCode = companyCode,
                PrincipalIds = new List<Guid> { principalId },
                ConnectionName = connectionName,
                IntegrationName = integrationName
            }).DataAccessFilters;

        }

        /// <summary>
        /// Creates data access filter.
        /// </summary>
        /// <param name="filter">The filter.</param>
        public void CreateFilter(DataAccessFilter filter)
        {
            // Every write in this service goes through CreateAndSaveChanges with
            // UnitOfWorkScopeOption.ForceCreateNew.
            _scopeFactory.CreateAndSaveChanges(() => {
                _dataAccessFilterRepository.Create(filter);
            }, UnitOfWorkScopeOption.ForceCreateNew);
        }

        /// <summary>
        /// Deletes a filter by id.
        /// </summary>
        /// <param name="id">The id.</param>
        public void DeleteFilterById(Guid id)
        {
            _scopeFactory.CreateAndSaveChanges(() => {
                _dataAccessFilterRepository.Delete(x => x.Id == id);
            }, UnitOfWorkScopeOption.ForceCreateNew);
        }

        public void DeleteFilterByPrincipalId(params Guid[] principalIds)
        {
            _scopeFactory.CreateAndSaveChanges(() => {
                // An empty principalIds array matches no row, because Contains is false for every
                // PrincipalId, so nothing is deleted.
                _dataAccessFilterRepository.BatchDelete(i => principalIds.Contains(i.PrincipalId));
            }, UnitOfWorkScopeOption.ForceCreateNew);
        }

        public void DeleteFilterByCompanyCode(string companyCode, string systemConnectionName)
        {
            _scopeFactory.CreateAndSaveChanges(() => {
                // Both the company code and the connection name must match, so the same company
                // code on another connection keeps its filters.
                _dataAccessFilterRepository.BatchDelete(i => i.Company == companyCode && i.SystemConnectionName == systemConnectionName);
            }, UnitOfWorkScopeOption.ForceCreateNew);
        }

        public void DeleteFiltersBySystemConnection(string connectionName)
        {
            _scopeFactory.CreateAndSaveChanges(() => {
                _dataAccessFilterRepository.BatchDelete(i => i.SystemConnectionName == connectionName);
            }, UnitOfWorkScopeOption.ForceCreateNew);
        }

        public void DeleteFiltersByIntegration(string integrationName)
        {
            _scopeFactory.CreateAndSaveChanges(() => {
                // Lowering both sides makes the match case-insensitive, so "Ledger" and "LEDGER"
                // delete the same filters.
                _dataAccessFilterRepository.BatchDelete(i => i.IntegrationName.ToLower() == integrationName.ToLower());
            }, UnitOfWorkScopeOption.ForceCreateNew);
        }
    }
}
