/*
 * Answers admin-access questions by combining the organization item ids on which the user holds
 * admin access with the organization tree. A check passes when any id returned by the tree lookup
 * appears in that set. Tenant checks start from a source id, item checks start from an
 * organization item id, and the nested filter only forwards whether system-level items are
 * included. The ids are copied into a hash set once, so each membership test is a constant-time
 * lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelraTro.Tenants
{
    public class OrganizationAdminTreeLookup
    {
        private readonly OrganizationTreeLookup _organizationTreeLookup;
        private readonly HashSet<Guid> _orgItemIdsWithAdminAccess;

        /// <summary>
        /// Leaves both fields null, so only overrides of the virtual checks can run on an instance
        /// built this way.
        /// </summary>
        public OrganizationAdminTreeLookup()
        {
        }

        public OrganizationAdminTreeLookup(IEnumerable<Guid> orgItemIdsWithAdminAccess, OrganizationTreeLookup organizationTreeLookup)
        {
            _organizationTreeLookup = organizationTreeLookup;
            _orgItemIdsWithAdminAccess = new HashSet<Guid>(orgItemIdsWithAdminAccess);
        }

        public virtual bool IsAdminForCustomer()
        {
            var customerOrgItemId = _organizationTreeLookup.GetCustomerOrganizationId();

            return _orgItemIdsWithAdminAccess.Contains(customerOrgItemId);
        }

        public virtual bool IsAdminForTenant(Guid tenantId, Filter filter = null)
        {
            // A null filter becomes a default one, so system-level items are left out unless the
            // caller asks for them.
            filter = filter ?? new Filter();
            return _organizationTreeLookup.GetAncestorIdsFromSourceId(tenantId, new OrganizationTreeLookup.Filter() { IncludeSystemLevel = filter.IncludeSystemLevel }).Any(id => _orgItemIdsWithAdminAccess.Contains(id));
        }

        public virtual bool IsAdminForOrganizationItem(Guid orgItemId, Filter filter = null)
        {
            filter = filter ?? new Filter();
            return _organizationTreeLookup.GetAncestorIdsFromOrganizationItemIds(new[] { orgItemId }, new OrganizationTreeLookup.Filter() { IncludeSystemLevel = filter.IncludeSystemLevel }).Any(id => _orgItemIdsWithAdminAccess.Contains(id));
        }

        public bool HasAccessToOneSystemLevel()
        {
            return _organizationTreeLookup.GetSystemLevelOrgItemIds().Any(id => _orgItemIdsWithAdminAccess.Contains(id));
        }

        // ReSharper disable once UnusedMember.Global
        public class Filter
        {
            public bool IncludeSystemLevel { get; set; }
        }
    }
}
