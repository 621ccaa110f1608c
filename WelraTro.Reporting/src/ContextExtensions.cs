/*
 * Extension methods that ask whether the context's current user may access a company. Each
 * resolves IDataAccessService from the context and passes it the context's UserId, identifying the
 * company either by integration, connection and code or by Id.
 */
using System;
using WelraTro.Core;
using WelraTro.Reporting.Security;

namespace WelraTro.Reporting;

public static class ContextExtensions
{
	public static bool HasAccessToCompany(this IContext context, string integrationName, string connectionName, string companyCode)
	{
		var service = context.ResolveService<IDataAccessService>();
		return service.UserHasAccessToCompany(context.UserId,
			integrationName, connectionName, companyCode);
	}

	public static bool HasAccessToCompany(this IContext context, Guid companyId)
	{
		var service = context.ResolveService<IDataAccessService>();
		return service.UserHasAccessToCompany(context.UserId, companyId);
	}
}
