/*
 * Entity with no data beyond its composite key of tenant, principal and company ids, so each such
 * combination is stored at most once.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using WelraTro.DataAccess;

namespace WelraTro.Security
{
    public class UserCompanyAccess : ITenantEntity
    {
        [Key, Column(Order = 1)]
        public Guid TenantId { get; set; }

        [Key, Column(Order = 2)]
        public Guid PrincipalId { get; set; }

        [Key, Column(Order = 3)]
        public Guid CompanyId { get; set; }
    }
}
