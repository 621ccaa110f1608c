/*
 * Lists the SQL and model sources a definition can be based on.
 */
namespace WelraTro.Framework.Meta
{
	public enum BasedOnType
    {
        SqlTable,

        /// <summary>
        /// With 2 set here, value 1 is unused and CTE ends at 6.
        /// </summary>
        SqlQuery = 2,

        SqlFromClause,

		MiniTable,

		CombinedDimensions,

		CTE
	}
}
