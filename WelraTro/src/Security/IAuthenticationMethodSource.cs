/*
 * Supplies a sequence of authentication methods.
 */
using System.Collections.Generic;

namespace WelraTro.Security
{
	public interface IAuthenticationMethodSource
	{
		IEnumerable<IAuthenticationMethod> GetMethods();
	}
}
