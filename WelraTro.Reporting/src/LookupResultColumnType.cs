/*
 * Roles of lookup result columns; the tree roles are numbered from eleven.
 */
namespace WelraTro.Reporting
{
	public enum LookupResultColumnType
	{
		Default = 1,
		Period = 2,
		Measure = 3,
        TreeId = 11,
        TreeNodeId = 12,
        TreeNodeDescription = 13,
        TreeNodeLevelNo = 14,
	}
}
