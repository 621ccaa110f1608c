/*
 * Period column roles; Other is zero and so the default value.
 */
namespace WelraTro.Reporting.Report.Parameters
{
    public enum PeriodColumnType
    {
        Other,
        Id,
        Year,
        Period
    }
}
