/*
 * Links a role to a label group for a customer; the three [Key] properties form one composite key,
 * so each link is stored once.
 */
namespace WelraTro.Reporting.Report.Roles
{
    using WelraTro.DataAccess;

    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    public class RoleFullLabelGroup : ICustomerEntity
    {
        [Key]
        [Column(Order = 1)]
        public Guid CustomerId { get; set; }

        [Key]
        [Column(Order = 2)]
        public Guid RoleId { get; set; }

        [Key]
        [Column(Order = 3)]
        public Guid LabelGroupId { get; set; }
    }
}
