/*
 * Gives callers access to the current Autofac lifetime scope without them knowing where it comes
 * from.
 */
using Autofac;

namespace WelraTro.Autofac
{
	public interface ILifetimeScopeProvider
	{
		ILifetimeScope GetLifetimeScope();
	}
}
