/*
 * Defines workspaces that group library items and the tables that give users, roles and library
 * items access to a workspace. It also defines view models that pair each of these with a CanEdit
 * flag. Each link table is keyed by tenant, workspace and member id, so a user, role or item
 * appears at most once per workspace within a tenant. The view classes hold a resolved user, role
 * id, item or workspace in place of the bare link row.
 */
namespace WelraTro.Reporting.Report
{
    using WelraTro.DataAccess;

    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    public class LibraryWorkspaceUserView
    {
        public WelraTro.Users.User User { get; set; }

        public bool CanEdit { get; set; }
    }

    public class LibraryWorkspaceRoleView
    {
        public Guid RoleId { get; set; }

        public bool CanEdit { get; set; }
    }

    public class LibraryWorkspaceLibraryItemView
    {
        public LibraryItem LibraryItem { get; set; }

        public bool CanEdit { get; set; }

        public bool OnlyInWorkflow { get; set; }
    }

    public class LibraryItemWorkspaceView
    {
        public LibraryWorkspace Workspace { get; set; }

        public bool CanEdit { get; set; }
    }

    public class LibraryWorkspace : ITenantEntity
    {
        [Key]
        [Column(Order = 1)]
        public Guid TenantId { get; set; }

        /// <summary>
        /// Id alone is not the key: TenantId comes first, so any lookup by key needs both values.
        /// </summary>
        [Key]
        [Column(Order = 2)]
        public Guid Id { get; set; }

        [Required]
        [MaxLength(50)]
        public string Name { get; set; }

        public string Description { get; set; }

        [Required]
        public DateTime CreationDate { get; set; }

        [Required]
        public Guid UserId { get; set; }

        public bool HasWorkflow { get; set; }

        public Guid? ParentId { get; set; }

        public int Order { get; set; }

        public string Type { get; set; }

        public string Origin { get; set; }

        /// <summary>
        /// Only Id and CreationDate are assigned here; UserId, Name and the rest keep their
        /// defaults until set, even though they are marked [Required].
        /// </summary>
        public LibraryWorkspace()
        {
            Id = Guid.NewGuid();
            CreationDate = DateTime.UtcNow;
        }
    }

    public class LibraryWorkspaceUsers : ITenantEntity
    {
        [Key]
        [Column(Order = 1)]
        public Guid TenantId { get; set; }

        [Key]
        [Column(Order = 2)]
        public Guid WorkspaceId { get; set; }

        [Key]
        [Column(Order = 3)]
        public Guid UserId { get; set; }

        [Required]
        public bool CanEdit { get; set; }

        /// <summary>
        /// Only the user link table records an Origin; the role and item link tables have none.
        /// </summary>
        public string Origin { get; set; }
    }

    public class LibraryWorkspaceRoles : ITenantEntity
    {
        [Key]
        [Column(Order = 1)]
        public Guid TenantId { get; set; }

        [Key]
        [Column(Order = 2)]
        public Guid WorkspaceId { get; set; }

        [Key]
        [Column(Order = 3)]
        public Guid RoleId { get; set; }

        [Required]
        public bool CanEdit { get; set; }
    }

    public class LibraryWorkspaceLibraryItems : ITenantEntity
    {
        [Key]
        [Column(Order = 1)]
        public Guid TenantId { get; set; }

        [Key]
        [Column(Order = 2)]
        public Guid WorkspaceId { get; set; }

        [Key]
        [Column(Order = 3)]
        public Guid LibraryItemId { get; set; }

        [Required]
        public bool CanEdit { get; set; }
    }

    public class RecentlyUsedModel
    {
        public Guid Id { get; set; }

        public DateTime CreationDate { get; set; }
    }
}
