/*
 * Mediator request without a typed result that carries a customer id and a tenant id.
 */
using System;
using WelraTro.Infrastructure.Mediator;

namespace WelraTro.Tenants
{
    public class DeleteTenantItemsCommand : IRequest
    {
        public Guid CustomerId { get; set; }
        public Guid TenantId { get; set; }
    }
}
