/*
 * Interface exposing a single read-only array of SourceColumn objects.
 */
namespace WelraTro.Reporting.Report.Definition
{
    public interface ISourceColumnsFilter
    {
        SourceColumn[] Columns { get; }
    }
}
