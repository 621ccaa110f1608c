/*
 * Exposes the designer's user options as typed properties over the inherited CustomSettings store.
 * Each property reads a named key with a fallback default and writes the same key back when set.
 * The title is read from the shared Settings store instead, and the design service name is a fixed
 * value that is never stored.
 */
using System.Windows.Forms;
using Infragistics.Win.UltraWinTabControl;
using Microsoft.Office.Interop.Excel;
using WelraTro.Reporting;
using WelraTro.ReportDesigner.Forms;
using WelraTro.ReportDesigner.Shared.ViewModels.Windows;
using WelraTro.ReportPlayer;
using WelraTro.Toolkit;
using WelraTro.Toolkit.Forms;

namespace WelraTro.ReportDesigner
{
    public sealed class DesignerSettings : ReportingSettings
    {
        /// <summary>
        /// Used when no UpdateFrequency value has been saved yet.
        /// </summary>
        const int UpdateFrequencyDefault = 7;
        /// <summary>
        /// Static, so it reads the shared Settings store with "Report Designer" as the default,
        /// independent of any application instance.
        /// </summary>
        public static string DesignerTitle => Settings.GetSetting("DesignerTitle", "Report Designer");

        public DesignerSettings(IReportingApplication app) : base(app) { }

        public int UpdateFrequency
        {
            get { return CustomSettings.GetInt("UpdateFrequency", UpdateFrequencyDefault); }
            set { CustomSettings.SetValue("UpdateFrequency", value); }
        }

        public bool AutoHeaders
        {
            get { return CustomSettings.GetBool("AutoHeaders", false); }
            set { CustomSettings.SetValue("AutoHeaders", value); }
        }
        public bool AutoParameters
        {
            get { return CustomSettings.GetBool("AutoParameters", true); }
            set { CustomSettings.SetValue("AutoParameters", value); }
        }

        public bool ShowModulesTooltips
        {
            get { return CustomSettings.GetBool("ShowModulesTooltips", true); }
            set { CustomSettings.SetValue("ShowModulesTooltips", value); }
        }

        /// <summary>
        /// Stored as the enum member's name text rather than a number; the getter passes
        /// Conditionally to EnumParse as the fallback value.
        /// </summary>
        public CreateGroupOption CreateGroupOption
        {
            get { return CustomSettings.GetString("CreateGroupOption").EnumParse(CreateGroupOption.Conditionally); }
            set { CustomSettings.SetValue("CreateGroupOption", value.ToString()); }
        }

        public bool Excel2003Compatibility
        {
            get { return CustomSettings.GetBool("Excel2003Compatibility", false); }
            set { CustomSettings.SetValue("Excel2003Compatibility", value); }
        }

        /// <summary>
        /// A fixed name with no setter and no stored key, so it is the same for every settings
        /// instance.
        /// </summary>
        public string DesignService { get { return "ReportDesign.asmx"; } }

        public bool OpenInRunMode
        {
            get { return CustomSettings.GetBool("OpenInRunMode", false); }
            set { CustomSettings.SetValue("OpenInRunMode", value); }
        }
    }
}
