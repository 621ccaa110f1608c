/*
 * Enumerates Excel function kinds, numbered implicitly from zero, Get through Function.
 */
namespace WelraTro.Reporting.Report.Excel
{
    public enum ExcelFunctionType
    {
        Get,
        Tree,
        Expression,
        Reference,
        Parameter,
        Function
    }
}
