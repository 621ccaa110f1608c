/*
 * Defines the mediator query that carries principal ids, integration, connection and company code
 * as criteria, with tenant ids starting as an empty sequence. Its result wrapper holds the
 * matching filters as a list.
 */
using WelraTro.DataAccess;
using WelraTro.Infrastructure.Mediator;
using System.Collections.Generic;
using WelraTro.Toolkit.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System;

namespace WelraTro.Reporting.Security
{
    public class GetDataAccessFiltersQuery : IRequest<GetDataAccessFiltersQueryResult>
    {
        public IEnumerable<Guid> PrincipalIds { get; set; }
        public string IntegrationName { get; set; }
        public string ConnectionName { get; set; }
        public string CompanyCode { get; set; }

        /// <summary>
        /// If this is empty, the current context tenant id will be used.
        /// </summary>
        public IEnumerable<Guid> TenantIds { get; set; } = Enumerable.Empty<Guid>();
    }

    public class GetDataAccessFiltersQueryResult {
        public List<DataAccessFilter> DataAccessFilters { get; set; }
    }
}
