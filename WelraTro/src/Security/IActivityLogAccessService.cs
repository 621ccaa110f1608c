/*
 * Answers whether access is granted for a given Guid id.
 */
using System;

namespace WelraTro.Security
{
	public interface IActivityLogAccessService
	{
		bool HasAccess(Guid id);
	}
}
