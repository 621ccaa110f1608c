/*
 * Holds reporting preferences in two backing stores. The trace flags and execute timeout live in
 * the HistorySettings custom settings, while auto-connect, auto-start and the portal address go
 * through static wrappers over the global Settings store. HistorySettings and FileMappings are
 * assigned after construction by code in the assembly, as ReportingApplication.LoadSettings does.
 * Members that read them need that assignment to have happened first.
 */
using System;
using WelraTro.Controls;
using WelraTro.Reporting;
using WelraTro.ReportDesigner.Shared;
using WelraTro.Toolkit;
using WelraTro.Toolkit.Forms;
using System.Windows.Forms;

namespace WelraTro.ReportPlayer
{
    public class ReportingSettings
    {
        #region Constructor

        public ReportingSettings(IReportingApplication app)
        {
            ReportingApp = app;
        }
        
        #endregion

        #region Events

        public event EventHandler SettingsChanged;

        /// <summary>
        /// The property setters in this class never raise this event, so callers must invoke it
        /// themselves after changing values; with no subscribers it does nothing.
        /// </summary>
        public void NotifyChange()
        {
            if (SettingsChanged != null)
                SettingsChanged(this, EventArgs.Empty);
        }

        #endregion

        #region Properties

        public IReportingApplication ReportingApp { get; private set; }

        public HistorySettings HistorySettings { get; internal set; }

        public FileMappings FileMappings { get; internal set; }

        /// <summary>
        /// Reads through HistorySettings, so ShowSQL, ShowRQL and ExecuteTimeout require
        /// HistorySettings to be assigned first.
        /// </summary>
        protected CustomSettingsCollection CustomSettings => HistorySettings.CustomSettings;

        public string GetDictionary(Guid modelId)
        {
            return HistorySettings.ModelsHistory[modelId].Dictionary;
        }

        public void SetDictionary(Guid modelId, string dictionary)
        {
            HistorySettings.ModelsHistory[modelId].Dictionary = dictionary;
        }

        public bool ShowTrace
        {
            get { return ShowRQL || ShowSQL; }
        }
        
        public bool ShowSQL
        {
            get { return CustomSettings.GetBool("ShowSQL", false); }
            set { CustomSettings.SetValue("ShowSQL", value); }
        }
        public bool ShowRQL
        {
            get { return CustomSettings.GetBool("ShowRQL", false); }
            set { CustomSettings.SetValue("ShowRQL", value); }
        }

        /// <summary>
        /// With nothing stored, this falls back to the current global RqlTimeout, e.g. 30 stays 30.
        /// The setter writes both places, so the stored value and the live timeout stay in step.
        /// </summary>
        public int ExecuteTimeout
        {
            get { return  CustomSettings.GetInt("ExecuteTimeout", Settings.RqlTimeout); }
            set 
            { 
                CustomSettings.SetValue("ExecuteTimeout", value);
                Settings.RqlTimeout = value;
            }
        }

        public bool AutoConnect
        {
          get { return GetSetting("AutoConnect", true); }
          set { SetSetting("AutoConnect", value); }
        }

        public bool AutoStart
        {
          get { return GetSetting("AutoStart", true); }
          set { SetSetting("AutoStart", value); }
        }
        
        public string LicensedTo { get; set; }

        public string LicensedCompany { get; set; }

        public const string EmptyPortalAddress = "http://";

        public static string PortalAddress
        {
            get { return GetSetting("PortalAddress", EmptyPortalAddress); }
            set { SetSetting("PortalAddress", value); }
        }

        public static bool IsPortalAddressValid
        {
            get
            {
                var testAddress = PortalAddress.Trim();

                return !String.IsNullOrEmpty(testAddress) && !testAddress.EndsWith("://");
            }
        }
        
        public static bool IsStandalone
        {
            get { return GetSetting("PortalAddress", null) == null; }
        }

        /// <summary>
        /// Needs a valid portal address plus a non-empty user, password and tenant.
        /// </summary>
        public bool CanConnect
        {
            get
            {
                return IsPortalAddressValid
                    && !String.IsNullOrEmpty(HistorySettings.CurrentUser)
                    && !String.IsNullOrEmpty(HistorySettings.CurrentPassword)
                    && !String.IsNullOrEmpty(HistorySettings.CurrentTenant);
            }
        }

        /// <summary>
        /// These static helpers forward to the global Settings store, so their values are not held
        /// per instance.
        /// </summary>
        protected static string GetSetting(string name, string defaultValue)
        {
            return Settings.GetSetting(name, defaultValue);
        }

        protected static bool GetSetting(string name, bool defaultValue)
        {
            return Settings.GetSetting(name, defaultValue);
        }

        protected static void SetSetting(string name, string value)
        {
            Settings.SetSetting(name, value, true, false);
        }

        protected static void SetSetting(string name, bool value)
        {
            Settings.SetSetting(name, value, true, false);
        }
        
        #endregion
    }

}
