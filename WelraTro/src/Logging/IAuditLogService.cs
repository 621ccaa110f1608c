/*
 * Creates audit entries with optional session, data and user details, returning a Guid; Cleanup
 * takes a date and returns an int.
 */
using System;

namespace WelraTro.Logging
{
	public interface IAuditLogService
	{
		Guid CreateEntry(AuditLogType actionType, string message, string sessionId = null, object data = null, string ipAddress = null, string userName = null, string email = null);

		int Cleanup(DateTime fromDate);
	}
}
