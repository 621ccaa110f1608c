/*
 * Defines module attribute kinds with fixed explicit numeric values, None being zero.
 */
namespace WelraTro.Reporting
{
	public enum ModuleAttributeType
	{
		None = 0,
		PrimaryKey = 1,
		ForeignKey = 2,
		Group = 3,
		Measure = 4,
		Month = 5,
		User = 6,
		TreeLongName = 7,
		TreeShortName = 8,
		AttributeTemplate = 9
	}
}
