/*
 * Storage kinds for module attributes; Dimension is -1, below the others, which run from zero to
 * nine.
 */
namespace WelraTro.Reporting
{
	public enum ModuleStorageType
	{
		None = 0,
		Id = 1,
		Key = 2,
		PeriodPivot = 3,
		Value = 4,
		Modify = 5,
		Insert = 6,
		KeyValue = 7,
		StoredKey = 8,
		StoredHiddenKey = 9,
		Dimension = -1
	}
}
