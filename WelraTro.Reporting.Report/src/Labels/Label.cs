using WelraTro.DataAccess;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace WelraTro.Reporting.Report.Labels
{
    /// <summary>
    /// Label for filtering the library grid and drillbacks.
    /// </summary>
    public class Label : IOrgItemEntity
    {
        /// <summary>
        /// Composite key part one: labels are scoped by context.
        /// </summary>
        [Key]
        [Column(Order = 1)]
        public Guid ContextId { get; set; }

        /// <summary>
        /// Composite key part two: the label id is unique only within its context.
        /// </summary>
        [Key]
        [Column(Order = 2)]
        public Guid Id { get; set; }

        /// <summary>
        /// Name of the label to display.
        /// </summary>
        [Column(Order = 3)]
        public string Name { get; set; }

        /// <summary>
        /// Foreign key to the Label Group.
        /// </summary>
        [Column(Order = 4)]
        public Guid LabelGroupId { get; set; }
    }
}
