/*
 * Reads data access filters through the repository's CrossContextRead and keeps those whose
 * TenantId is in the given list. Each kept filter is flattened into a TenantUserCompany row that
 * pairs a tenant and principal with a company, its description, and its connection and integration
 * names. ToArray materializes the rows, so the query runs during the call and not later on
 * enumeration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelraTro.DataAccess;

namespace WelraTro.Reporting.Security
{
    public class CrossTenantUserAccessService
    {
        private readonly IRepository<DataAccessFilter> _accessFilterRepository;
        
        public CrossTenantUserAccessService(IRepository<DataAccessFilter> accessFilterRepository)
        {
            _accessFilterRepository = accessFilterRepository;
        }

        public IEnumerable<TenantUserCompany> GetTenantUserCompanies(IEnumerable<Guid> tenantIds)
        {
            return _accessFilterRepository.CrossContextRead().Where(daf => tenantIds.Contains(daf.TenantId))
                .Select(daf => new TenantUserCompany {
                    TenantId = daf.TenantId,
                    CompanyId = daf.Id,
                    Company = daf.Company,
                    CompanyDescription = daf.CompanyDescription,
                    PrincipalId = daf.PrincipalId,
                    SystemConnectionName = daf.SystemConnectionName,
                    IntegrationName = daf.IntegrationName
                }).ToArray();
        }
    }
    
    public class TenantUserCompany
    {
        public Guid TenantId { get; set; }
        public string SystemConnectionName { get; set; }
        
        public string IntegrationName { get; set; }
        
        public Guid CompanyId { get; set; }
        
        public string Company { get; set; }
        
        public string CompanyDescription { get; set; }
        
        public Guid PrincipalId { get; set; }
    }
}
