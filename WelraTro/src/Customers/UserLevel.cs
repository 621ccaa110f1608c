/*
 * Per-customer access levels, declared in the order basic, reporting, budgeting, design, which
 * gives them the values 0 to 3.
 */
namespace WelraTro.Customers
{
	public enum UserLevel
	{
		BasicUser,
		ReportingUser,
		BudgetingUser,
		DesignUser,
	}
}
