/*
 * Enum of six database operation kinds: Alter, Insert, Delete and three Create kinds.
 */
namespace WelraTro.DataAccess
{
	public enum DatabasePermission
	{
		Alter,
		Insert,
		Delete,
		CreateDatabase,
		CreateTable,
		CreateView,
	}

}
