/*
 * Customer-scoped role entity with a composite key of CustomerId then Id, ordered by the Column
 * attributes, plus a name and a description.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using WelraTro.DataAccess;

namespace WelraTro.Roles
{
    public class Role : ICustomerEntity
    {
        [Key]
        [Column(Order = 1)]
        public Guid CustomerId { get; set; }

        [Key]
        [Column(Order = 2)]
        public Guid Id { get; set; }

        [Column(Order = 3)]
        public string Name { get; set; }

        [Column(Order = 4)]
        public string Description { get; set; }
    }
}
