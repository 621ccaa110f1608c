/*
 * Links a user to a role within a customer; because the composite key is CustomerId, RoleId and
 * UserId, each assignment can exist only once.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using WelraTro.DataAccess;

namespace WelraTro.Roles
{

    public class UserRole: ICustomerEntity
    {
        [Key]
        [Column(Order = 1)]
        public Guid CustomerId { get; set; }

        [Key]
        [Column(Order = 2)]
        public Guid RoleId { get; set; }

        [Key]
        [Column(Order = 3)]
        public Guid UserId { get; set; }
    }
}
