/*
 * Delegates that create Autofac lifetime scopes, one from an optional name and one from tenant,
 * customer and owner ids.
 */
using System;
using Autofac;

namespace WelraTro.Core
{
	public delegate ILifetimeScope ScopeFactory(string name = "");
	public delegate ILifetimeScope UserScopeFactory(Guid tenantId, Guid customerId, Guid ownerId);
}
