using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;
using WelraTro.Configuration;
using WelraTro.DataAccess;
using WelraTro.Toolkit;
using WelraTro.Toolkit.Json;

namespace WelraTro.Users
{
    /// <summary>
    /// Required on non-nullable value types such as bool and DateTime always passes validation,
    /// since they always hold a value.
    /// </summary>
    public class User : IMasterEntity
    {
        public Guid Id { get; set; }

        [Required]
        public string DisplayName { get; set; }

        public string Email { get; set; }
        public string Comment { get; set; }

        [Required]
        public bool Active { get; set; }

        [Required]
        public DateTime CreationDate { get; set; }
        
        public DateTime? TermsAcceptedDate { get; set; }

        /// <summary>
        /// Date when user has successfully logged in last time. Null if not ever logged in - in this case we have not sent welcome email
        /// </summary>
        public DateTime? LastLoginDate { get; set; }
        
        /// <summary>
        /// Set when hitting max login retries just for information purpose.
        /// </summary>
        public DateTime? LockoutDate { get; set; }

        /// <summary>
        /// Since 3.5 no longer a DB column. Marked with [NotMapped] since this is an entity data context and EF will complain about a missing mapping
        /// </summary>
        [NotMapped]
        [IgnoreDataMember]
        public bool IsLockedOut
        {
            get
            {
                // Derived only from LockoutDate; clearing that date unlocks the user.
                return LockoutDate.HasValue;
            }
        }

        /// <summary>
        /// Total number of logins - used to determine whether user has already loged in or not. Site admin can manually change value.
        /// </summary>
        [Required]
        public int LoginCount { get; set; }

        [Required]
        public bool IsTrial { get; set; }

        /// <summary>
        /// When a user hit the case that no Customer exists to connect to
        /// </summary>
        [Required]
        public bool IsPending { get; set; }

        /// <summary>
        /// New users get a fresh id, a UTC creation time and are active, not trial and with zero
        /// logins.
        /// </summary>
        public User()
        {
            Id = Guid.NewGuid();
            CreationDate = DateTime.UtcNow;
            Active = true;

            LoginCount = 0;
            IsTrial = false;
        }
    }
}
