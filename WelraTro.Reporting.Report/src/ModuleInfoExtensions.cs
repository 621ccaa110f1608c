/*
 * Turns module info, parameter nodes and function nodes into Excel formula text through the
 * localized function table, choosing the Get, Parameter or Function type. Module info passes both
 * its dimension name and its own name.
 */
namespace WelraTro.Reporting.Report
{
    using WelraTro.Reporting.Report.Excel;

    public static class ModuleInfoExtensions
    {
        public static string ToExcelFormula(this ModuleInfo mi)
        {
            return ExcelFunctions.Localized.GetFormula(ExcelFunctionType.Get, mi.DimensionName, mi.Name);
        }
        public static string ToExcelFormula(this ParameterNode pNode)
        {
            return ExcelFunctions.Localized.GetFormula(ExcelFunctionType.Parameter, pNode.Name);
        }
        public static string ToExcelFormula(this FunctionNode fNode)
        {
            return ExcelFunctions.Localized.GetFormula(ExcelFunctionType.Function, fNode.Name);
        }
    }
}
