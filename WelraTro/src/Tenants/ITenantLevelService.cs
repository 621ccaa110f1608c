/*
 * Per-tenant boolean level checks, each taking only the tenant Guid.
 */
using System;

namespace WelraTro.Tenants
{
    public interface ITenantLevelService
    {
        bool IsStart(Guid tenantId);
        bool HasStart(Guid tenantId);
        bool HasSmart(Guid tenantId);
        bool HasComplete(Guid tenantId);
        bool HasMcl(Guid tenantId);
    }
}
