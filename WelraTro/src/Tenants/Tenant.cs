/*
 * Entity for a tenant keyed by customer id and its own id; the constructor fills the own id with a
 * new Guid. Level is not mapped. It is stored through LevelString in the TenantLevel column as the
 * enum member name.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics;
using WelraTro.DataAccess;

namespace WelraTro.Tenants
{
    [DebuggerDisplay("{Name,nq} - {DisplayName}")]
    public class Tenant : ICustomerEntity, ISoftDeletedEntity
    {
        [Key, Column(Order = 1)]
        public Guid CustomerId { get; set; }

        public Tenant()
        {
            Id = Guid.NewGuid();
        }

        [Key, Column(Order = 2)]
        public Guid Id { get; set; }

        [Required, MaxLength(250, ErrorMessage = "WelraTro.ValidationError.Tenant.TooLongTenantName")]
        public string Name { get; set; }

        public string DisplayName { get; set; }
        public bool Active { get; set; }
        public bool IsDeleted { get; set; }
        [Column("TenantLevel")]
        public string LevelString
        {
            get { return Level.ToString(); }
            // Enum.Parse is case-sensitive and throws on a null, empty or unknown name, so an
            // invalid stored level fails when assigned.
            private set { Level = (TenantLevel)Enum.Parse(typeof(TenantLevel), value); }
        }

        [NotMapped]
        public TenantLevel Level { get; set; }

        public bool MclEnabled { get; set; }
    }
}
