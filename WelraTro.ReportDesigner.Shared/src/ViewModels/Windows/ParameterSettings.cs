/*
 * Parameter definitions and their values, both starting out as empty collections.
 */
using WelraTro.Reporting;
using WelraTro.Reporting.Report.Definition;
using System.Linq;

namespace WelraTro.ReportDesigner.Shared.ViewModels.Windows
{
    public class ParameterSettings
    {
        public ParameterSettings()
        {
            this.Parameters = new ParameterCollection();
            this.ParameterValues = new ParameterValueCollection();
        }

        public ParameterCollection Parameters { get; set; }
        public ParameterValueCollection ParameterValues { get; set; }

        public bool IsComplete
        {
            // True when every value entry is non-null. An empty value collection counts as
            // complete, and parameters without a value entry are not checked.
            get { return this.ParameterValues.All(pv => pv.Value != null); }
        }
    }
}
