/*
 * Delegate returning a resilient executor for a named resilience type.
 */
namespace WelraTro.Resiliency
{
	public delegate IResilientExecutor ResilientExecutorFactory(string resilienceType);
}
