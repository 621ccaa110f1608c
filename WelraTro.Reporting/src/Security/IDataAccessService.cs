/*
 * Declares queries on which companies, system connections and users a user or tenant may reach,
 * and on the resolved filter expression groups for one user and company.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using WelraTro.Users;
using WelraTro.Reporting.Rql;

namespace WelraTro.Reporting.Security
{
    public interface IDataAccessService
    {
        Company GetAllowedCompany(Guid userId, Guid companyId);
        IEnumerable<Company> GetAllowedCompanies(Guid userId);
        IEnumerable<Company> GetAllowedCompanies(Guid userId, string integrationName, string systemConnectionName);
        bool UserHasAccessToCompany(Guid userId, Guid companyId);
        /// <summary>
        /// Names the company by integration name, system connection name and company code instead
        /// of by its Guid.
        /// </summary>
        bool UserHasAccessToCompany(Guid userId, string integrationName, string systemConnectionName, string companyCode);
        IEnumerable<string> GetAllowedSystemConnectionNames(Guid userId, string integrationName);
        Task<IEnumerable<Guid>> GetUsersWithAccessToAllCompaniesAsync(Guid tenantId, IEnumerable<Guid> companyIds);
        Task<List<Guid>> GetUserIdsWithAssignedAccessToAllCompaniesAsync(List<Guid> companyIds);
        Task<List<Guid>> GetUserIdsWithFullDataAccessAsync(Guid tenantId);
        IEnumerable<User> GetUsersWithAccessToAnyCompany(Guid tenantId, string integrationName, string systemConnectionName, IEnumerable<string> companyCodes);
        /// <summary>
        /// Returns ExpressionInfoGroupCollection items for one user, integration, system connection
        /// and company code.
        /// </summary>
        IEnumerable<ExpressionInfoGroupCollection> GetResolvedFilters(Guid userId, string integrationName, string systemConnectionName, string companyCode);
    }
}
