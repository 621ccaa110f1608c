/*
 * Defines a mediator query for one user and org item, and its result, an array of company entries.
 * Each entry holds the company's id, display name and code, and its tenant's id, name and level.
 * It also holds its system connection's id and name and whether access is limited.
 */
using System;
using WelraTro.Infrastructure.Mediator;

namespace WelraTro.Reporting.Security
{
    /// <summary>
    /// Gets a list of user companies a user has access to.
    /// </summary>
    public class GetUserCompanyAccessQuery : IRequest<GetUserCompanyAccessQueryResult>
    {
        public Guid UserId { get; set; }
        public Guid OrgItemId { get; set; }
    }

    public class GetUserCompanyAccessQueryResult
    {
        public GetUserCompanyAccessQueryResult.Company[] Companies { get; set; }

        public class Company {
            public Guid Id { get; set; }
            public string DisplayName { get; set; }
            public Guid TenantId { get; set; }
            public string TenantName { get; set; }
            public Guid SystemConnectionId { get; set; }
            public string SystemConnectionName { get; set; }
            public string CompanyCode { get; set; }
            public string TenantLevel { get; set; }
            public bool HasLimitedAccess { get; set; }
        }
    }
}
