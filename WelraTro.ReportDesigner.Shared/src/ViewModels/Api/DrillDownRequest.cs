/*
 * A drill-down request: the report definition, filters, a query and parameter values, plus a flag
 * asking for attributes to be translated.
 */
using WelraTro.Reporting;
using WelraTro.Reporting.Report.Definition;
using WelraTro.Reporting.Report.Instance;

namespace WelraTro.ReportDesigner.Shared.ViewModels.Api
{
   public class DrillDownRequest
   {
      public ReportDefinition ReportDefinition { get; set; }
      public DrillDownFilter[] Filters { get; set; }
      public DrillDownQuery Query { get; set; }
      public ParameterValueCollection ParameterValues { get; set; }
      public bool TranslateAttributes { get; set; }
   }
}
