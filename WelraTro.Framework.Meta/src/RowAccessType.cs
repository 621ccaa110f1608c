/*
 * Row access modes; InsertDelete's value 3 equals Insert (1) plus Delete (2).
 */
namespace WelraTro.Framework.Meta
{
	public enum RowAccessType
	{
		Change = 0,

		Insert=1,

		Delete=2,

		InsertDelete=3
	}
}
