/*
 * Delegate returning an activity-log access service for a source type.
 */
namespace WelraTro.Security
{
	public delegate IActivityLogAccessService ActivityLogAccessFactory(string sourceType);
}
