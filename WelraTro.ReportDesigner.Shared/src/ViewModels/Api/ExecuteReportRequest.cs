/*
 * A request that pairs a report definition with the parameter values to run it with.
 */
using WelraTro.Reporting;
using WelraTro.Reporting.Report.Definition;

namespace WelraTro.ReportDesigner.Shared.ViewModels.Api
{
   public class ExecuteReportRequest
   {      
      public ReportDefinition ReportDefinition { get; set; }
      public ParameterValueCollection ParameterValueCollection { get; set; }
   }
}
