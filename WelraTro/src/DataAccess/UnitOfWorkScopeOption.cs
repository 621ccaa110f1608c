/*
 * Chooses whether a unit-of-work scope joins an existing one or is forced new; the scope factory's
 * Create defaults to JoinExisting.
 */
namespace WelraTro.DataAccess
{
	public enum UnitOfWorkScopeOption
	{
		JoinExisting,
		ForceCreateNew
	}
}
