/*
 * Roles a column can play in a tree hierarchy, from 1 to 8.
 */
namespace WelraTro.Framework.Meta
{
	public enum TreeType
	{
		None = 0,
		Id=1,
		Description=2,
		LevelNo=3,
		ParentId=4,
		ParentDescription=5,
		SequenceNo=6,
		TreeId = 7,
		Percentage = 8,
	}
}
