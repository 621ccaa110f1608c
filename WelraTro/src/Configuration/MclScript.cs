/*
 * Database entity mapped to the MclScripts table that holds one Data text per row, keyed by Id and
 * tied to an integration through IntegrationId.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using WelraTro.DataAccess;

namespace WelraTro.Configuration
{
    [Table("MclScripts")]
    public class MclScript : IMasterEntity
    {
        [Key, Column(Order = 1)]
        public Guid Id { get; set; }
        public Guid IntegrationId { get; set; }
        public string Data { get; set; }
    }
}
