/*
 * Describes a library item entity and its category tags, whose metadata is serialized by data
 * contract but not stored as part of the tag. The constructor gives each new item its own id, a
 * UTC creation time and an empty tag list, so callers can add tags straight away.
 */
namespace WelraTro.Reporting.Report
{
    using WelraTro.DataAccess;

    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    public class CategoryTag
    {
        public string Name { get; set; }

        /// <summary>
        /// Not mapped, so the metadata is not persisted among the tag's columns.
        /// </summary>
        [NotMapped]
        public CategoryTagMetadata Metadata { get; set; }
    }

    [System.Runtime.Serialization.DataContract]
    public class CategoryTagMetadata
    {
        [System.Runtime.Serialization.DataMember(Name="DateValue")]
        public DateTime DateValue { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "SortOrder")]
        public int SortOrder { get; set; }
    }

    public class LibraryItem : IOrgItemEntity, ISoftDeletedEntity
    {
        [SolrodorKey]
        // ReSharper disable once InconsistentNaming
        public Guid ContextId { get; set; }

        [Key]
        [Column(Order = 1)]
        public Guid Id { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Not mapped, so tags are not loaded or saved with the item's own columns; the constructor
        /// makes sure the list is non-null on a new instance.
        /// </summary>
        [NotMapped]
        public List<CategoryTag> CategoryTags { get; set; }

        [Required]
        public string Type { get; set; }

        [Required]
        public Guid SourceId { get; set; }

        // All Library Items have a Creation date
        [Required]
        public DateTime CreationDate { get; set; }

        // All Library Items have a User
        [Required]
        public Guid UserId { get; set; }

        /// <summary>
        /// Not set by the constructor, so it stays null until assigned.
        /// </summary>
        public IEnumerable<LibraryWorkspace> WorkspaceItems { get; set; }

        public string Origin { get; set; }

        public bool IsDistributed { get; set; }

        public bool IsDeleted { get; set; }

        public LibraryItem()
        {
            Id = Guid.NewGuid();
            CreationDate = DateTime.UtcNow;
            CategoryTags = new List<CategoryTag>();
        }
    }
}
