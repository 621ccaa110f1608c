using WelraTro.DataAccess;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace WelraTro.Reporting.Report.Labels
{
    /// <summary>
    /// A collection of labels representing the exclusive filtering on the library grid for report items.
    /// </summary>
    public class LabelGroup : IOrgItemEntity
    {
        /// <summary>
        /// Composite key part one: groups are scoped by context.
        /// </summary>
        [Key]
        [Column(Order = 1)]
        public Guid ContextId { get; set; }

        [Key]
        [Column(Order = 2)]
        public Guid Id { get; set; }

        /// <summary>
        /// Name of the label group to display.
        /// </summary>
        [Column(Order = 3)]
        public string Name { get; set; }

        /// <summary>
        /// The type of group. Exclusive or Inclusive.
        /// </summary>
        [Column("GroupType")]
        public string GroupTypeString
        {
            // Persisted as the enum name so the stored column stays readable text.
            get
            {
                return GroupType.ToString();
            }
            private set
            {
                // Used when loading from storage; a stored name that is not a GroupType member
                // makes Enum.Parse throw.
                this.GroupType = (GroupType)Enum.Parse(typeof(GroupType), value);
            }
        }

        /// <summary>
        /// The type of label group. Exclusive or inclusive.
        /// </summary>
        [NotMapped]
        public GroupType GroupType { get; set; }
    }
}
