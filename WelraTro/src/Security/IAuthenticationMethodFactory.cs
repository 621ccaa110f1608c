/*
 * Looks up one authentication method by id, or returns all of them.
 */
using System.Collections.Generic;

namespace WelraTro.Security
{
	public interface IAuthenticationMethodFactory
	{
		IAuthenticationMethod Get(string id);
		IEnumerable<IAuthenticationMethod> GetAll();
	}
}
