/*
 * One authentication method's id, type, sort order, active state, plugin name and external flag.
 * It checks whether a user, given by Guid or username, is connected to the method.
 */
using System;
namespace WelraTro.Security
{
	public interface IAuthenticationMethod
	{
		string Id { get; }
		string Type { get; }
		int SortOrder { get; }
		bool IsActive { get; }

		bool IsUserConnectedToMethod(Guid userId);
		bool IsUserConnectedToMethod(string username);
		/// <summary>
		/// The out overload also yields the matched user's Guid.
		/// </summary>
		bool IsUserConnectedToMethod(string username, out Guid userId);

		string GetAuthenticationUserId(string email);

        string PluginName { get; }
        bool IsExternalMethod { get; }
    }
}
