/*
 * Links a customer to a library item; the two [Key] properties form one composite key, so each
 * customer and item pair is stored once.
 */
namespace WelraTro.Reporting.Report
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    public class DistributedSystemLibraryItem : WelraTro.DataAccess.ICustomerEntity
    {
        [Key]
        [Column(Order = 1)]
        public Guid CustomerId { get; set; }

        [Key]
        [Column(Order = 2)]
        public Guid LibraryItemId { get; set; }
    }
}
