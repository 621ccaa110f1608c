/*
 * Storage filter values; Both equals 3, the sum of Row and Column.
 */
namespace WelraTro.Reporting.Report.Definition
{
    public enum StorageFilter
    {
        None = 0,
        Row = 1,
        Column = 2,
        Both = 3,
        CellValue = 4,
    }
}
