/*
 * Marks a library item as a user's favourite within a tenant; the composite key of tenant, user
 * and item allows one row per user and item pair.
 */
namespace WelraTro.Library
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    public class LibraryItemFavourite : WelraTro.DataAccess.ITenantEntity
    {
        [Key]
        [Column(Order = 1)]
        public Guid TenantId { get; set; }

        [Key]
        [Column(Order = 2)]
        public Guid UserId { get; set; }

        [Key]
        [Column(Order = 3)]
        public Guid LibraryItemId { get; set; }
    }
}
