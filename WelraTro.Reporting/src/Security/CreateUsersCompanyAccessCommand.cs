/*
 * Carries user ids and company ids for a mediator request that has no response, plus a
 * SkipAdminAccessValidation flag.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using WelraTro.DataAccess;
using WelraTro.Infrastructure.Mediator;
using WelraTro.Toolkit;

namespace WelraTro.Reporting.Security
{
    public class CreateUsersCompanyAccessCommand : IRequest
    {
        public List<Guid> UserIds { get; set; }
        public List<Guid> CompanyIds { get; set; }
        public bool SkipAdminAccessValidation { get; set; }
    }
}
