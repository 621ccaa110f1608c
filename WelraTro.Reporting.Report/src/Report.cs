/*
 * Report extends the definition header with context, definition, model and type fields. It stores
 * the dimensions and expressions it uses as comma-separated columns, exposed as lists through
 * unmapped properties. ReportDraft ties a user to an originating report, a library item and a
 * report id, with creation and update times.
 */
namespace WelraTro.Reporting.Report
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Linq;
    using System.Xml.Serialization;

    using WelraTro.DataAccess;
    using WelraTro.Reporting.Report.Definition;

    using System.Collections.Generic;

    public class Report : DefinitionHeader, IOrgItemEntity

    {
        [SolrodorKey]
        // ReSharper disable once InconsistentNaming
        [XmlElement(Order = 24)]
        public Guid ContextId { get; set; }

        [XmlElement(Order = 25)]
        public Guid DefinitionId { get; set; }

        [XmlElement(Order = 26)]
        public Guid ModelId { get; set; }

        [XmlElement(Order = 27)]
        public string Type { get; set; }

        [Column("UsedDimensions")]

        [XmlElement(Order = 28)]
        public string UsedDimensionsCsv { get; set; }

        [NotMapped]

        [XmlArray(Order = 29)]
        public List<string> UsedDimensions
        {
            // Builds a new list on every read, so adding to the returned list does not change the
            // stored CSV; assign the whole list back instead. A null or empty CSV gives an empty
            // list.
            get
            {
                if (String.IsNullOrEmpty(UsedDimensionsCsv)) return new List<string>();
                var list = UsedDimensionsCsv.Split(new[] { ',' }).ToList();
                return list;
            }
            set
            {
                // A null list throws from string.Join. Entries are not escaped: A and B,C are
                // stored as A,B,C and read back as three entries.
                UsedDimensionsCsv = string.Join(",", value);
            }
        }

        [Column("UsedExpressions")]

        [XmlElement(Order = 30)]
        public string UsedExpressionsCsv { get; set; }

        [NotMapped]

        [XmlArray(Order = 31)]
        public List<string> UsedExpressions
        {
            // Same scheme as UsedDimensions: a new list on each read, and an empty list for a null
            // or empty column.
            get
            {
                if (String.IsNullOrEmpty(UsedExpressionsCsv)) return new List<string>();
                var list = UsedExpressionsCsv.Split(new[] { ',' }).ToList();
                return list;
            }
            set
            {
                UsedExpressionsCsv = string.Join(",", value);
            }
        }

        /// <summary>
        /// Neither stored nor written to XML, so the value exists only on the in-memory object.
        /// </summary>
        [NotMapped]
        [XmlIgnore]
        public string FileName { get; set; }
    }

    public class ReportDraft : IOrgItemEntity
    {
        public ReportDraft()
        {
            Id = Guid.NewGuid();
            // One timestamp is shared, so CreationDate and UpdatedDate start out equal.
            var date = DateTime.UtcNow;
            CreationDate = date;
            UpdatedDate = date;
        }

        [SolrodorKey]
        // ReSharper disable once InconsistentNaming
        public Guid ContextId { get; set; }

        [Key]
        [Column(Order = 1)]
        public Guid Id { get; set; }

        [Required]
        public Guid OriginatingReportId { get; set; }

        [Required]
        public Guid UserId { get; set; }

        [Required]
        public Guid LibraryItemId { get; set; }

        [Required]
        public Guid ReportId { get; set; }

        [Required]
        public DateTime CreationDate { get; set; }

        [Required]
        public DateTime UpdatedDate { get; set; }

        public string Comment { get; set; }
    }
}
