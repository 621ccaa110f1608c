using WelraTro.DataAccess;
using WelraTro.Toolkit.Data;
using System.Diagnostics;
using System.ComponentModel.DataAnnotations;

namespace WelraTro.Reporting.Tree
{
    [DebuggerDisplay("({Id,nq}) {Name} - {Description}")]
    public class TreeHeaderRow
    {
        /// <summary>
        /// Each column is mapped by the end of its source column name rather than an exact match.
        /// </summary>
        [EndsWithFieldMapping]
        public long Id { get; set; }

        [EndsWithFieldMapping]
        public string Name { get; set; }

        [EndsWithFieldMapping]
        public string Description { get; set; }

        [EndsWithFieldMapping]
        public string Dimension { get; set; }
    }

    [DebuggerDisplay("({TreeId,nq}) {Id,nq} - {Description}")]
    public class TreeStructureRow
    {
        public string Id { get; set; }

        public string Description { get; set; }
        public string ParentDescription { get; set; }

        /// <summary>
        /// The level of this field in the hierarchy.
        /// The level of the root node (has no parent) is 0.
        /// The level of children is 1 greater than their parent's level.
        /// </summary>
        public long LevelNo { get; set; }

        /// <summary>
        /// The root node has no parent.
        /// </summary>
        public string ParentId { get; set; }

        /// <summary>
        /// Unitialised: 0
        /// Top:         1
        /// Child:       2
        ///   ... every increasing number...
        /// Bottom:      n
        /// 
        /// Within a particular level, the sequence number is unique and never reused for multiple nodes.
        /// This means that the bottom of a particular tree path will always have the highest sequence number in that level, until a new element is added at a lower level.
        /// </summary>
        public long SequenceNo { get; set; }

        public long TreeId { get; set; }
        
        /// <summary>
        /// Carried with the row for use by consumers.
        /// </summary>
        public decimal Percentage { get; set; }
    }
}
