/*
 * Table index kinds with explicit values: NonClustered is 0, Clustered is 1.
 */
namespace WelraTro.Reporting.Report.Definition
{
    public enum TableIndexType
    {
        NonClustered = 0,
        Clustered = 1,
    };
}
