/*
 * Defines the customer entity stored in the Customers table, plus two plain data shapes. One is a
 * notification payload with customer, tenant and user details, and the other is a minimal pair of
 * id and display name.
 */
using WelraTro.DataAccess;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace WelraTro.Customers
{
    [Table("Customers")]
    public class Customer : IMasterEntity, ISoftDeletedEntity
    {
        /// <summary>
        /// Each new instance gets a fresh random Id and a UTC creation time, so callers need not
        /// set either. ExternalIdentifier starts as an empty string rather than null.
        /// </summary>
        public Customer()
        {
            Id = Guid.NewGuid();
            CreationDate = DateTime.UtcNow;
            ExternalIdentifier = string.Empty;
        }

        public Guid Id { get; set; }
        public string Name { get; set; }
        public bool IsTrial { get; set; }
        public bool IsDeleted { get; set; }
        public string CountryCode { get; set; }
        public bool IsAccountingOffice { get; set; }
        public CustomerType Type { get; set; }
        public string ZuoraAccountNumber { get; set; }
        public Guid? ZuoraEntityId { get; set; }
        public DateTime? CustomerEndDate { get; set; }
        public Guid? VismaCustomerId { get; set; }
        /// <summary>
        /// The MaxLength attributes cap these text columns, for example at 250 characters for
        /// Contact, 254 for Email and 50 for Origin.
        /// </summary>
        [MaxLength(250)]
        public string Contact { get; set; }
        [MaxLength(254)]
        public string Email { get; set; }
        public string Comments { get; set; }
        public DateTime CreationDate { get; set; }
        [MaxLength(50)]
        public string Origin { get; set; }
        /// <summary>
        /// External identifier used by function provider. Nullable to avoid updating all tabes in all tenants
        /// </summary>
        [MaxLength(50)]
        public string ExternalIdentifier { get; set; }
        public DateTime? CancelledDate { get; set; }
        public bool IsInstalled { get; set; }
    }

    /// <summary>
    /// Payload naming the created customer, its tenant, the user's email, the integration, the
    /// country and the origin.
    /// </summary>
    public class CustomerCreatedNotification
    {
        public Guid CustomerId { get; set; }
        public Guid TenantId { get; set; }
        public string CustomerName { get; set; }
        public string UserEmail { get; set; }
        public string IntegrationName { get; set; }
        public string Country { get; set; }
        public string Origin { get; set; }
    }

    /// <summary>
    /// Smallest customer shape: only the id and the name to show.
    /// </summary>
    public class CustomerInfo
    {
        public Guid Id { get; set; }
        public string DisplayName { get; set; }
    }
}
