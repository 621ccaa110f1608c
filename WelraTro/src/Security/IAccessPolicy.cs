/*
 * A single policy answering whether access is granted, taking no arguments.
 */
namespace WelraTro.Security
{
	public interface IAccessPolicy
	{
		bool HasAccess();
	}
}
