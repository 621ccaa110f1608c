/*
 * Entity for one stored setting, keyed jointly by Key and UserId, with its value and its type name
 * both kept as strings.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System;

namespace WelraTro.Configuration
{
    public class Setting
    {
        [Key]
        [Column(Order = 2)]
        public string Key { get; set; }

        [Key]
        [Column(Order = 3)]
        public Guid UserId { get; set; }

        public string Value { get; set; }

        public string Type { get; set; }

        public bool IsSystemSetting { get; set; }
    }
}
