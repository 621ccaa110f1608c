/*
 * Minimal view of an organization item: its id, its name and a tenant flag.
 */
using System;

namespace WelraTro.Tenants
{
    public class OrganizationItemLite
    {
        public Guid Id { get; set; }
        public bool IsTenant { get; set; }
        public string Name { get; set; }
    }
}
