/*
 * SQL join kinds for a link, numbered from 0 to 3 by default.
 */
namespace WelraTro.Framework.Meta
{
	public enum LinkType
	{
		InnerJoin,

		LeftOuterJoin,

		RightOuterJoin, 

		FullOuterJoin
	}
}
