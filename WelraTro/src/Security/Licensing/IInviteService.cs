/*
 * Saves InstallData as an invite and returns a string; GetInvite takes a key string and returns
 * InstallData.
 */
namespace WelraTro.Security.Licensing
{
	public interface IInviteService
	{
		InstallData GetInvite(string keyStr);
		string SaveInvite(InstallData installData);
	}
}
