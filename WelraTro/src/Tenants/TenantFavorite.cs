/*
 * Entity in the TenantFavorites table linking a user id to a tenant id within a customer. The
 * three ids form the composite key, so each combination is stored at most once.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using WelraTro.DataAccess;

namespace WelraTro.Tenants
{
    [Table("TenantFavorites")]
    public class TenantFavorite : ICustomerEntity
    {
        [Key, Column(Order = 1)]
        public Guid CustomerId { get; set; }

        [Key, Column(Order = 2)]
        [Required]
        public Guid TenantId { get; set; }

        [Key, Column(Order = 3)]
        [Required]
        public Guid UserId { get; set; }
    }
}
