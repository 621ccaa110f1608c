/*
 * Defines a mediator query whose user id is fixed at construction and read-only after that. Its
 * result lists company ids and starts as an empty list rather than null.
 */
using System;
using System.Collections.Generic;
using WelraTro.Infrastructure.Mediator;

namespace WelraTro.Reporting.Security
{
    public class GetUserCompanyAccessesQuery : IRequest<GetUserCompanyAccessesQueryResult>
    {
        public GetUserCompanyAccessesQuery(Guid userId)
        {
            UserId = userId;
        }

        public Guid UserId { get; }
    }

    public class GetUserCompanyAccessesQueryResult
    {
        public List<Guid> CompanyIds { get; set; } = new List<Guid>();
    }
}
