/*
 * Declares tenant reads by id, name, customer or user, plus create, update, delete and a per-user
 * favorite flag. Most methods are synchronous; only the customer-based queries also have
 * Task-returning forms.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace WelraTro.Tenants
{
    public interface ITenantService
    {
        /// <summary>
        /// Both flags must be supplied, since neither parameter has a default.
        /// </summary>
        int GetTenantCount(bool includeInactive, bool includeDeleted);
        Tenant GetTenantById(Guid id);
        IEnumerable<Tenant> GetTenantsByIds(IEnumerable<Guid> tenantIds);

        Tenant GetTenantByName(string name);

        IEnumerable<Tenant> GetAllTenantsForCustomer();

        IEnumerable<Guid> GetAllTenantIds();

        void CreateTenant(Tenant tenant);

        void UpdateTenant(Tenant tenant);

        void DeleteTenant(Guid tenantId);

        IEnumerable<Tenant> GetTenantsForUser(Guid userId);

        void SetTenantIsFavorite(Guid tenantId, Guid userId, bool isFavorite);

        IEnumerable<Tenant> GetTenantsInCustomer(Guid customerId);

        /// <summary>
        /// Task-returning counterpart of GetTenantsInCustomer, taking the same customer Guid.
        /// </summary>
        Task<IEnumerable<Tenant>> GetTenantsInCustomerAsync(Guid customerId);

        /// <summary>
        /// Takes a concrete List of customer ids together with a user id.
        /// </summary>
        Task<IEnumerable<Tenant>> GetTenantsInCustomersByUserAsync(Guid userId, List<Guid> customerIds);

        IEnumerable<Guid> GetTenantIdsInCustomer(Guid customerId);

        IEnumerable<Tenant> GetAllTenants();
    }
}
