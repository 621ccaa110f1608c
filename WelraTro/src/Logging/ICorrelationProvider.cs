/*
 * Supplies a Correlation object; the call takes no arguments.
 */
namespace WelraTro.Logging
{
	public interface ICorrelationProvider
	{
		Correlation GetCorrelation();
	}
}
