/*
 * Links a library item to a label within one context; the three key columns together form a
 * composite key, so each pairing is stored once per context.
 */
using WelraTro.DataAccess;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace WelraTro.Reporting.Report.Labels
{
    /// <summary>
    /// Label and Library Item Relationship
    /// </summary>
    public class LibraryItemLabel : IOrgItemEntity
    {
        [Key]
        [Column(Order = 1)]
        public Guid ContextId { get; set; }

        [Key]
        [Column(Order = 2)]
        public Guid LibraryItemId { get; set; }

        [Key]
        [Column(Order = 3)]
        public Guid ReportLabelId { get; set; }
    }
}
