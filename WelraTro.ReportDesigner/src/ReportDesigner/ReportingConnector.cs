/*
 * COM-visible connector that turns a dimension and attribute into bracketed display text. The
 * design environment is looked up again from the Excel window handle on each access, and it is
 * null when the add-in or the designer app is not connected. When connected, KPI names resolve
 * through KPI nodes and other attributes resolve through module info. Otherwise, or when no module
 * is found, the raw names are bracketed.
 */
namespace WelraTro.ReportDesigner
{
    using WelraTro.Reporting;
    using WelraTro.Reporting.Rql;
    using WelraTro.ReportPlayer;
    using System.Runtime.InteropServices;

    [Guid("74E13376-5D36-4353-8FC5-7BD43F3FF6B4")]
    [ClassInterface(ClassInterfaceType.None), ComVisible(true)]
    public class ReportingConnector : IReportingConnector
    {
        private ReportDesignerApplication DesignerApp { get { return Globals.GetDesignerApp(Globals.ThisAddIn.Application.Hwnd); } }
        private DesignEnvironment Env { get { return (Globals.ThisAddIn.IsConnected && DesignerApp != null) ? DesignerApp.CurrentEnvironment : null; } }

        /// <summary>
        /// Callers must check first that Env is non-null, because this dereferences it directly.
        /// </summary>
        private ModuleInfo GetModuleInfo(AttributeInfo att)
        {
            return Env.GetMeta().GetModuleInfo(att.UniqueName);
        }

        private ItemNode GetKpiInfo(AttributeInfo att)
        {
            return Env.GetMeta().GetKpiNode(att.Name);
        }

        /// <summary>
        /// In the fallback case, dimension Sales and attribute Region give [Sales.Region], or
        /// [Region] when isTreeRef is true. A missing KPI node falls back to the AttributeInfo name
        /// in brackets.
        /// </summary>
        public string GetDisplayName(int row, int col, string dimension, string attribute, bool isTreeRef)
        {
            if (Env != null && Env.IsConnected)
            {
                var att = new AttributeInfo(dimension, attribute);
                if (dimension == "KPI")
                {
                    var kpi = GetKpiInfo(att);
                    return FormatText(kpi != null ? kpi.DisplayName : att.Name);
                }
                else
                {
                    var module = GetModuleInfo(att);
                    if (module != null)
                        return FormatText(module.GetDisplayName());
                }
            }
            return isTreeRef ? FormatText(attribute) : FormatText(dimension, attribute);
        }

        private static string FormatText(AttributeInfo info)
        {
            return FormatText(info.DimensionName, info.Name);
        }

        private static string FormatText(string dimension, string attribute)
        {
            return FormatText(dimension + "." + attribute);
        }

        private static string FormatText(string txt)
        {
            return "[" + txt + "]";
        }
    }
}
