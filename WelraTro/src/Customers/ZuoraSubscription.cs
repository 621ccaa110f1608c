/*
 * Entity whose composite key is the entity id, the account number and the subscription number, in
 * that column order. An optional creation date is its only other value.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using WelraTro.DataAccess;

namespace WelraTro.Customers
{
    public class ZuoraSubscription : IMasterEntity
    {
        [Key]
        [Column(Order = 0)]
        public Guid ZuoraEntityId { get; set; }

        [Key]
        [Column(Order = 1)]
        public string ZuoraAccountNumber { get; set; }

        [Key]
        [Column(Order = 2)]
        public string ZuoraSubscriptionNumber { get; set; }

        public DateTime? CreationDate { get; set; }
    }
}
