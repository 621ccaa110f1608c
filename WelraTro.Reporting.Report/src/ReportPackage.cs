/*
 * A report package is a tenant-scoped record with creation and modification times and an author.
 * Its library item ids are not mapped; they are kept as ReportPackageLibraryItem rows keyed by
 * tenant, package and item.
 */
namespace WelraTro.Reporting.Report
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using WelraTro.DataAccess;

    public class ReportPackage : ITenantEntity
    {
        [Key]
        [Column(Order = 1)]
        public Guid TenantId { get; set; }

        [Key]
        [Column(Order = 2)]
        public Guid Id { get; set; }

        [Required]
        public DateTime DateCreated { get; set; }

        [Required]
        public DateTime DateModified { get; set; }

        public string Author { get; set; }

        [NotMapped]
        public IEnumerable<Guid> LibraryItemIds { get; set; }

        public ReportPackage()
        {
            // DateCreated and DateModified come from two separate UtcNow reads, so they can differ
            // slightly.
            Id = Guid.NewGuid();
            DateCreated = DateTime.UtcNow;
            DateModified = DateTime.UtcNow;
        }
    }

    public class ReportPackageLibraryItem : ITenantEntity
    {
        [Key]
        [Column(Order = 1)]
        public Guid TenantId { get; set; }

        /// <summary>
        /// Column Order 3 puts LibraryItemId last in the key, after ReportPackageId, whatever the
        /// declaration order.
        /// </summary>
        [Key]
        [Column(Order = 3)]
        public Guid LibraryItemId { get; set; }

        [Key]
        [Column(Order = 2)]
        public Guid ReportPackageId { get; set; }

        public int Order { get; set; }
    }
}
