using System;
using WelraTro.Customers;
using WelraTro.DataAccess;

namespace WelraTro.Security
{
    /// <summary>
    /// Invite and install payload for a user, keyed by Key.
    /// </summary>
    [Serializable]
    public class InstallData
    {
        public Guid CustomerId { get; set; }
        public string Email { get; set; }
        /// <summary>
        /// Marks the invite as a trial.
        /// </summary>
        public bool IsTrial { get; set; }
        public bool CreateDefaultOrgItem { get; set; }
        public bool SetAdminOnOrgItem { get; set; }
        public string StartUrl { get; set; }
        public bool SetCanManageCustomer { get; set; }
        public string Name { get; set; }
        public string EncryptedPassword { get; set; }
        public bool Delete { get; set; }
        /// <summary>
        /// The key the invite queries look up.
        /// </summary>
        public string Key { get; set; }
        public bool CreateDefaultTenant{ get; set; }
        public bool TrimAssignments { get; set; }

        /// <summary>
        /// When this property is true, we don't change the user's password and try to assign the logged in user's organization item to that user.
        /// </summary>
        public bool UpdateOnly { get; set; }

        /// <summary>
        /// Shows if user has been automatically created related to SAML security
        /// </summary>
        public bool AutomaticallyTriggered { get; set; }

        /// <summary>
        /// The date which generated for creating invite
        /// </summary>
        public DateTime InviteDate { get; set; }

        /// <summary>
        /// Date when user accepted terms i.e. time of invitation
        /// </summary>
        public DateTime? TermsAcceptedDate { get; set; }

        /// <summary>
        /// Optional language preference
        /// </summary>
        public string Language { get; set; }

        /// <summary>
        /// Optional country code preference
        /// </summary>
        public string CountryCode { get; set; }

        /// <summary>
        /// Whether the user is an accounting office employee
        /// </summary>
        public bool IsAccountingOffice { get; set; }

        /// <summary>
        /// User's employer type
        /// </summary>
        public CustomerType Type { get; set; }

        /// <summary>
        /// Initial integration chosen by user during signup
        /// </summary>
        public string InitialIntegrationName { get; set; }
    }
}
