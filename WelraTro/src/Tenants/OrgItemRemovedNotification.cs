/*
 * Plain data class holding three ids and a type string, with no behavior.
 */
using System;

namespace WelraTro.Tenants
{
    public class OrgItemRemovedNotification
    {
        public Guid Id { get; set; }
        public Guid CustomerId { get; set; }
        public Guid SourceId { get; set; }
        public string Type { get; set; }
    }
}
