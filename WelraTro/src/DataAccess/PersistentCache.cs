/*
 * Entity stored in the PersistentCache table, holding one cached value as text together with its
 * type name and expiry.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using WelraTro.Toolkit;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Schema;

namespace WelraTro.DataAccess
{
    [Table("PersistentCache")]
    [DebuggerDisplay("{Key} = {Value}")]
    public class PersistentCache : IMasterEntity
    {
        public PersistentCache()
        {
            // Each new instance gets a fresh Guid key.
            Id = Guid.NewGuid();
        }

        [Key]
        public Guid Id { get; set; }

        [Required]
        public string Key { get; set; }

        [Required]
        public string Value { get; set; }

        /// <summary>
        /// PersistentCacheProvider stores this in UTC and compares it against DateTime.UtcNow.
        /// </summary>
        public DateTime ExpiresAt { get; set; }

        [Required]
        public string Type { get; set; }
    }
}
