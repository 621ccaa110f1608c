/*
 * Entity that links a user to an organization item with an admin flag, keyed by customer id and
 * then by its own id.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using WelraTro.DataAccess;

namespace WelraTro.Tenants
{
    public class OrganizationItemUser : ICustomerEntity
    {
        [Key]
        [Column(Order = 1)]
        public Guid CustomerId { get; set; }

        [Key]
        [Column(Order = 2)]
        public Guid Id { get; set; }
        public Guid OrganizationItemId { get; set; }
        public Guid UserId { get; set; }
        public bool IsAdmin { get; set; }

        public OrganizationItemUser()
        {
            Id = Guid.NewGuid();
        }

        /// <summary>
        /// Returns a shallow copy that keeps the same CustomerId and Id, so the copy has the same
        /// key as the original.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
