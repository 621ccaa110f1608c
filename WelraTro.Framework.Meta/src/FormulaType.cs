/*
 * Kinds of formula a value can hold; 8 is unassigned, and Null is 9.
 */
namespace WelraTro.Framework.Meta
{
	public enum FormulaType
	{
		None=0,

		SqlColumn=1,

		SqlExpression=2,

		Text=3,

		Integer=4,

		Real=5,

		Rql=6,

		SqlSubquery=7,

		Null=9
	}
}
