/*
 * Returns a connection string, either as text or as ConnectionArguments.
 */
namespace WelraTro.Master
{
	public interface IMasterService
	{
		string GetConnectionString();

		WelraTro.Core.ConnectionArguments GetConnectionStringArguments();
	}
}
