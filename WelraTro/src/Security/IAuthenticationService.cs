/*
 * Signs a user in and out, and locks, unlocks or checks a user's lock state by Guid. It also reads
 * and changes the current tenant, customer and session values, plus the authenticated id, username
 * and authentication method. SetCustomerAndTenantId changes the customer and the tenant in a
 * single call.
 */
using System;

namespace WelraTro.Security
{
	public interface IAuthenticationService
	{
		void SignIn(Guid userId, string username, string authenticationMethod, Guid tenantId, Guid customerId, bool rememberMe);
		/// <summary>
		/// Same as the first SignIn, with an additional externalId argument.
		/// </summary>
		void SignIn(Guid userId, string username, string authenticationMethod, Guid tenantId, Guid customerId, bool rememberMe, string externalId);
		void SignOut();

		bool IsLockedOut(Guid userId);
		void Lock(Guid userId);
		void Unlock(Guid userId);

		Guid GetTenantId();
		Guid GetCustomerId();
		string GetSessionId();
		void SetTenantId(Guid tenantId);
		void SetCustomerId(Guid customerId);
		void SetCustomerAndTenantId(Guid customerId, Guid tenantId);

		Guid GetAuthenticatedId();
		string GetUsername();
		string GetAuthenticationMethod();
	}
}
