/*
 * Answers whether access is granted under a policy given by name.
 */
namespace WelraTro.Security
{
	public interface IAccessService
	{
		bool HasAccess(string policy);
	}
}
