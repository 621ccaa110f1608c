using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using WelraTro.DataAccess;
using System;

namespace WelraTro.Customers
{
    /// <summary>
    /// Link between a customer and a user, keyed by both ids.
    /// </summary>
    public class CustomerUsers : IMasterEntity, ICloneable
    {
        [Key]
        [Column(Order = 0)]
        public Guid CustomerId { get; set; }

        [Key]
        [Column(Order = 1)]
        public Guid UserId { get; set; }

        /// <summary>
        /// The level is stored under the column UserLevel as its enum name; an unknown name fails
        /// to parse on load.
        /// </summary>
        [Column("UserLevel")] // backwards compatibility
        public string LevelString // internally the level is stored as string, but the native type is UserLevel.
        {
            get => Level.ToString();
            private set => Level = (UserLevel)Enum.Parse(typeof(UserLevel), value);
        }

        [NotMapped]
        public UserLevel Level { get; set; }

        public bool IsAuditor { get; set; }

        /// <summary>
        /// Autorizes the user to give grant access to WelraTro employees
        /// </summary>
        public bool IsAoEmployee { get; set; }

        /// <summary>
        /// Flags this customer as a favorite for the given user
        /// </summary>
        public bool IsFavorite { get; set; }

        /// <summary>
        /// Creates a copy of this instance, used for concurrency
        /// </summary>
        /// <returns>The copy of this instance.</returns>
        public object Clone()
        {
            // Shallow copy; all members are values or strings.
            return this.MemberwiseClone();
        }
    }
}
