/*
 * Checks that customer, tenant, logging and org-item-filter scopes nest. Scopes opened inside a
 * Task.Run override the outer values only within that task. After the task the outer values are
 * current again, and once every scope is disposed there is no current customer or tenant and no
 * active logging property.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using WelraTro.Customers;
using WelraTro.DataAccess;
using WelraTro.Logging;
using WelraTro.Tenants;
using Xunit;

namespace WelraTro.Tests.Server
{
    public class ScopeTests
    {
        [Fact]
        public async Task ScopesNestAndStayInTheirFlow()
        {
            Guid outer = Guid.NewGuid(), inner = Guid.NewGuid();
            using (new CustomerScope(outer))
            using (new TenantScope(outer))
            using (new LoggingScope(new Dictionary<string, object> { ["A"] = 1, ["B"] = 1 }))
            using (new DisableOrgItemFilterScope(true))
            {
                // The inner scopes live on the thread-pool task and are disposed there before the
                // outer assertions run.
                await Task.Run(() =>
                {
                    using (new CustomerScope(inner))
                    using (new TenantScope(inner))
                    using (new LoggingScope(new Dictionary<string, object> { ["B"] = 2 }))
                    using (new DisableOrgItemFilterScope(false))
                    {
                        Assert.Equal(inner, CustomerScope.Current.CustomerId);
                        Assert.Equal(inner, TenantScope.Current.TenantId);
                        Assert.Equal(2, LoggingScope.ActivePropertyValues["B"]);
                        Assert.False(DisableOrgItemFilterScope.Current.Disabled);
                    }
                });

                Assert.Equal(outer, CustomerScope.Current.CustomerId);
                Assert.Equal(outer, TenantScope.Current.TenantId);
                // The inner LoggingScope set B to 2 only inside the task, so the outer value 1 is
                // seen again here.
                Assert.Equal(1, LoggingScope.ActivePropertyValues["B"]);
                Assert.True(DisableOrgItemFilterScope.Current.Disabled);
            }

            Assert.Null(CustomerScope.Current);
            Assert.Null(TenantScope.Current);
            Assert.Empty(LoggingScope.ActivePropertyValues);
        }
    }
}
