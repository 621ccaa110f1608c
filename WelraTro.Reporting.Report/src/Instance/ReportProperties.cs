/*
 * Lists report property names, numbered implicitly from ForceRefresh at zero.
 */
namespace WelraTro.Reporting.Report.Instance
{
    public enum ReportProperties
    {
        ForceRefresh,
        ProtectInput,
        AddDetails,
        PreserveFormulas,
        ReplaceIndirect
    }
}
