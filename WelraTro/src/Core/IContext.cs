/*
 * Ambient context for a request: the authentication state of the user, their ids and display
 * names, tenant and customer, country, culture and authentication method, plus a service resolver
 * that takes extra arguments.
 */
namespace WelraTro.Core
{
	using System;

	public interface IContext
	{
		string Id { get; }

		bool IsAuthenticated { get; }

		string CountryCode { get; }
		
		Guid UserId { get; }

		Guid TenantId { get; }

		Guid CustomerId { get; }

		string CustomerName { get; }

		string TenantName { get; }

		string UserDisplayName { get; }

		string CultureName { get; }

		string Username { get; }
		
		string AuthenticationMethod { get; }

		T ResolveService<T>(params object[] arguments);
	}
}
