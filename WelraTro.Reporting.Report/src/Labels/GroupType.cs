/*
 * Group kinds: Standard is zero and so the default, or CustomerScoped.
 */
namespace WelraTro.Reporting.Report.Labels
{
    public enum GroupType
    {
        Standard,
        CustomerScoped
    }
}
