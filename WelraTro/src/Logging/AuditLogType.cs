/*
 * Audit event kinds: sign-in success or failure, logout and context change.
 */
namespace WelraTro.Logging
{
	public enum AuditLogType
	{
		SIGNIN_SUCCESS,
		SIGNIN_FAILURE,
		LOGOUT,
		CONTEXT_CHANGED
	}
}
