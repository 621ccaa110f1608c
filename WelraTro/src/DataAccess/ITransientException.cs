/*
 * Lets an exception report, through IsActiveTransient, whether it counts as transient.
 */
namespace WelraTro.DataAccess
{
	public interface ITransientException
	{
		bool IsActiveTransient { get; }
	}
}
