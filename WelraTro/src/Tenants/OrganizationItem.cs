/*
 * Entity for an organization item, keyed by customer id and then by id, with a nullable parent id.
 * The constructor gives each new item a fresh id and the current UTC creation time.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using WelraTro.DataAccess;

namespace WelraTro.Tenants
{
    public class OrganizationItem : ICustomerEntity, ISoftDeletedEntity
    {
        [Key]
        [Column(Order = 1)]
        public Guid CustomerId { get; set; }
        
        [Key]
        [Column(Order = 2)]
        public Guid Id { get; set; }

        public Guid LinkId { get; set; }

        public string Name { get; set; }

        public Guid? ParentId { get; set; }

        public Guid SourceId { get; set; }

        public string SourceType { get; set; }

        public bool IsDeleted { get; set; }

        public DateTime CreatedAtUtc { get; set; }

        public OrganizationItem()
        {
            Id = Guid.NewGuid();
            CreatedAtUtc = DateTime.UtcNow;
        }
    }
}
