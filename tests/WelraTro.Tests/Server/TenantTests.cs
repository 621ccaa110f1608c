/*
 * Tests organisation tree lookups over a fixed set of rows: a System root, a Customer below it, a
 * Group, and tenants. Linked shares Tenant's SourceId under a different parent, and Orphan points
 * to a parent that no row has. The tests cover subtree and ancestor queries with their filters,
 * admin rights taken from administered nodes, username filters for authentication routing, and
 * permission equality.
 */
using System;
using System.Linq;
using WelraTro.Security;
using WelraTro.Tenants;
using Xunit;
using Row = WelraTro.Tenants.OrganizationTreeLookup.OrganizationTreeRow;

namespace WelraTro.Tests.Server
{
    public class TenantTests
    {
        private static readonly Row SystemRow = new Row { Id = Guid.NewGuid(), SourceId = Guid.NewGuid(), SourceType = "System" };
        private static readonly Row Customer = new Row { Id = Guid.NewGuid(), ParentId = SystemRow.Id, SourceId = Guid.NewGuid(), SourceType = "Customer" };
        private static readonly Row Group = new Row { Id = Guid.NewGuid(), ParentId = Customer.Id, SourceId = Guid.NewGuid(), SourceType = "Group" };
        private static readonly Row Tenant = new Row { Id = Guid.NewGuid(), ParentId = Group.Id, SourceId = Guid.NewGuid(), SourceType = "Tenant" };
        /// <summary>
        /// Linked reuses Tenant's SourceId, so one source maps to two tree nodes.
        /// </summary>
        private static readonly Row Linked = new Row { Id = Guid.NewGuid(), ParentId = Customer.Id, SourceId = Tenant.SourceId, SourceType = "Tenant" };
        private static readonly Row Other = new Row { Id = Guid.NewGuid(), ParentId = Customer.Id, SourceId = Guid.NewGuid(), SourceType = "Tenant" };
        private static readonly Row Orphan = new Row { Id = Guid.NewGuid(), ParentId = Guid.NewGuid(), SourceId = Guid.NewGuid(), SourceType = "Tenant" };

        private static OrganizationTreeLookup Lookup() => new OrganizationTreeLookup(new[] { SystemRow, Customer, Group, Tenant, Linked, Other, Orphan });

        [Fact]
        public void TreeLookupFindsSubtreesAncestorsAndAdminRights()
        {
            var lookup = Lookup();
            var admin = new OrganizationAdminTreeLookup(new[] { Group.Id }, lookup);

            // Group's subtree holds Group and Tenant; only Tenant is a tenant, so its SourceId is
            // the only tenant id returned.
            Assert.Equal(new[] { Group.Id, Tenant.Id }, lookup.GetOrgIdsInSubtree(Group.Id, false));
            Assert.Equal(new[] { Tenant.SourceId }, lookup.GetTenantIdsInSubtree(Group.Id));
            // Ancestors start at every node with the SourceId: Tenant climbs through Group to
            // Customer, then Linked is added, Customer appears once, and the System root is left
            // out by default.
            Assert.Equal(new[] { Tenant.Id, Group.Id, Customer.Id, Linked.Id }, lookup.GetAncestorIdsFromSourceId(Tenant.SourceId));
            // Admin rights on Group cover Tenant below it but not Other, which hangs from
            // Customer; no customer-level node is administered.
            Assert.True(admin.IsAdminForTenant(Tenant.SourceId));
            Assert.False(admin.IsAdminForTenant(Other.SourceId));
            Assert.False(admin.IsAdminForCustomer());
        }

        /// <summary>
        /// Counts start from the default four, Tenant, Group, Customer and Linked. Excluding self
        /// drops both nodes with the SourceId, and excluding the customer level drops Customer,
        /// leaving Group alone. Including the system level adds the root, giving five.
        /// </summary>
        [Theory]
        [InlineData(false, false, false, 4)]
        [InlineData(true, true, false, 1)]
        [InlineData(false, false, true, 5)]
        public void AncestorFiltersDropSelfCustomerAndSystem(bool excludeSelf, bool excludeCustomer, bool includeSystem, int count)
        {
            var filter = new OrganizationTreeLookup.Filter { ExcludeSelf = excludeSelf, ExcludeCustomerLevel = excludeCustomer, IncludeSystemLevel = includeSystem };
            Assert.Equal(count, Lookup().GetAncestorIdsFromSourceId(Tenant.SourceId, filter).Count());
        }

        [Fact]
        public void DirectParentOfTwoSiblingsIsReturnedOnce()
        {
            var filter = new OrganizationTreeLookup.Filter { OnlyReturnDirectParent = true };
            Assert.Equal(new[] { Customer.Id }, Lookup().GetAncestorIdsFromOrganizationItemIds(new[] { Linked.Id, Other.Id }, filter));
        }

        [Fact]
        public void AncestorWalkEndsAtMissingParent()
        {
            // Orphan's ParentId matches no row, so once Orphan itself is excluded nothing is left.
            var filter = new OrganizationTreeLookup.Filter { ExcludeSelf = true };
            Assert.Empty(Lookup().GetAncestorIdsFromSourceId(Orphan.SourceId, filter));
        }

        [Theory]
        [InlineData("corp*", "alice@corpnet", true)]
        [InlineData("corp*", "corpnet\\alice", true)]
        [InlineData("corp*", "alice@other", false)]
        [InlineData("c?rp", "bob@CORP", true)]
        [InlineData("(", "bob@(", false)]
        public void AuthenticationRoutingMatchesUserNames(string filter, string username, bool expected)
        {
            Assert.Equal(expected, new AuthenticationRouting { Filter = filter }.IsMatch(username));
        }

        [Fact]
        public void PermissionsCompareByKeyAndNullEqualsNull()
        {
            // Equality compares permission keys, and the operators accept null on either side:
            // null equals null, and a permission never equals null.
            Permission none = null;
            Assert.True(new Permission("Tenants.Edit") == new Permission("Tenants.Edit"));
            Assert.True(none == null);
            Assert.False(none != null);
            Assert.True(new Permission("Tenants.Edit") != none);
        }
    }
}
