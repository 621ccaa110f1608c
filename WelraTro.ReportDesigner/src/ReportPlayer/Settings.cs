/*
 * Resolves application settings by key from several stores, caches the resolved values and exposes
 * them as typed static properties. A read goes from GetValue to the cache; on a miss, GetRawValue
 * tries the user or process environment variable, then the registry settings key under
 * HKEY_CURRENT_USER and then HKEY_LOCAL_MACHINE, then its Wow6432Node copy in a 64-bit process,
 * and finally the appSettings of the configuration section group. The first non-empty value is
 * token-expanded and cached, and a miss is cached too. Writes always update the cache and, when
 * persisted, go to an already set environment variable, otherwise to the registry and optionally
 * its mirror. The SMTP, trace, recent and several folder properties read and write the registry
 * directly, bypassing the cache and the other stores.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

namespace WelraTro.ReportPlayer
{
    public static class Settings
    {
        /// <summary>
        /// Fallback for CompatibilityVersion, which builds a System.Version from it, so it must
        /// stay in major.minor form.
        /// </summary>
        private const string AppCompatibilityVersion = "4.6";

        private const string REGISTRY_ROOT = @"Software\WelraTro Reporting";
        private const string REGISTRY_SETTINGS = @"Software\WelraTro Reporting\Settings";
        private const string REGISTRY_LICENSES = @"Software\WelraTro Reporting\Licenses";
        private const string REGISTRY_RECENT = @"Software\WelraTro Reporting\Recent";
        private const string REGISTRY_WOWROOT = @"Software\Wow6432Node\WelraTro Reporting";
        /// <summary>
        /// Read only by a 64-bit process on a 64-bit system, as the last registry stop before the
        /// config file.
        /// </summary>
        private const string REGISTRY_WOWSETTINGS = @"Software\Wow6432Node\WelraTro Reporting\Settings";
        private const string REGISTRY_WOWLICENSES = @"Software\Wow6432Node\WelraTro Reporting\Licenses";

        private const string DEFAULT_SERVICES_ADDRESS = "http://products.vendor.example/services/";
        private const string DEFAULT_REPORTS_ADDRESS = "http://shop.vendor.example/reports.aspx";
        private const string DEFAULT_AUTHENTICATION_PROVIDERS = "SOLRODOR,AD";

        public const int DefaultRqlTimeout = 300;

        private const int DEFAULT_IMPORT_TIMEOUT = 120;
        private const int DEFAULT_STORAGE_TIMEOUT = 300;

        /// <summary>
        /// Opened lazily by Configuration and guarded by Lock; null means the next read opens the
        /// exe configuration again.
        /// </summary>
        private static System.Configuration.Configuration _config;
        /// <summary>
        /// Set by the first OEMReplace call, so the OEM title is pushed to OEMHelper once per
        /// process. ResetAppSettings does not clear it, so a later OEMTitle change is not picked
        /// up.
        /// </summary>
        private static bool _oemTitleSet;
        /// <summary>
        /// Holds token-expanded values with case-insensitive keys, so "rqltimeout" and "RqlTimeout"
        /// share an entry. A null entry records that no store had the key, and that key is not
        /// looked up again until ResetAppSettings.
        /// </summary>
        private static readonly Dictionary<string, string> _appSettingsCache = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
        private static readonly AppSettingsReplacer _replacer = new AppSettingsReplacer();
        /// <summary>
        /// Guards _config, additions to the cache in GetValue, and clearing in ResetAppSettings.
        /// </summary>
        private static readonly object Lock = new object();

        #region Configuration

        /// <summary>
        /// When non-empty, replaces the My Documents path returned by GetBasePath, and with it the
        /// expansion of a leading ~ in setting values.
        /// </summary>
        public static string BasePath { get; set; } = null;

        public static System.Configuration.Configuration Configuration
        {
            get
            {
                // The lock lets concurrent first reads open the configuration once. An open
                // failure is rethrown as ConfigurationErrorsException with the original as inner
                // exception.
                lock (Lock)
                {
                    if (_config == null)
                    {
                        try
                        {
                            _config = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None);
                        }
                        catch (Exception ex)
                        {
                            throw new System.Configuration.ConfigurationErrorsException("Could not open configuration. Please use appropriate ConfigurationManager.", ex);
                        }

                    }
                }
                return _config;
            }
            // Replacing the configuration does not clear the value cache, so values already read
            // keep coming from the old one until ResetAppSettings. Assigning null makes the next
            // read reopen the exe configuration.
            set
            {
                lock (Lock)
                {
                    _config = value;
                }
            }
        }

        public static System.Configuration.AppSettingsSection AppSettingsSection
        {
            // Reads the appSettings section from the "WelraTro.Reporting" section group, not the
            // top-level appSettings. GetSection throws if the section is absent.
            get { return (System.Configuration.AppSettingsSection)GetSection("appSettings"); }
        }
        #endregion

        #region Environment Properties

        public static bool MultiClientRepository
        {
            get { return GetSetting("MultiClientRepository", false); }
            // Like the other two-argument SetSetting setters here, this only updates the cache:
            // nothing is persisted, and the value is lost at ResetAppSettings or restart.
            set { SetSetting("MultiClientRepository", value); }
        }

        public static bool RepositorySetupEnabled
        {
            get { return GetSetting("RepositorySetupEnabled", true); }
        }

        public static string RepositoryServer
        {
            // Empty when unset, which makes Standalone true.
            get { return GetValue("RepositoryServer", String.Empty); }
        }

        public static string RepositoryDatabase
        {
            get { return GetValue("RepositoryDatabase", String.Empty); }
        }

        /// <summary>
        /// Persists to the local machine or current user registry, mirrored to Wow6432Node in a
        /// 64-bit process. If a user environment variable for the key already exists, it receives
        /// the value instead.
        /// </summary>
        public static void SetRepositoryServer(string server, bool localMachine)
        {
            SetRawValue("RepositoryServer", server, localMachine, true, true);
        }

        public static string ResourcesFolder
        {
            // The default argument reads ContentFolder before the lookup, so a missing
            // ContentFolder throws SettingsException even when ResourcesFolder itself is
            // configured. The same holds for the other folder properties that default under
            // ContentFolder.
            get { return GetValue("ResourcesFolder", System.IO.Path.Combine(ContentFolder, "Resources")); }
        }

        public static string ReportsFolder
        {
            get { return GetValue("ReportsFolder", System.IO.Path.Combine(ContentFolder, "Reports")); }
        }

        public static string RepositoryFolder
        {
            get { return GetValue("RepositoryFolder", System.IO.Path.Combine(ContentFolder, "Repository")); }
        }

        public static string IntegrationsFolder
        {
            // Has no key of its own; it always sits under RepositoryFolder.
            get { return System.IO.Path.Combine(RepositoryFolder, "Integrations"); }
        }

        public static string ContentFolder
        {
            // The one-argument GetValue throws SettingsException when no store has a non-empty
            // value for the key.
            get { return GetValue("ContentFolder"); }
            set
            {
                // Cached values for other keys may have been expanded from the old ContentFolder,
                // for example the folder defaults and %Config% tokens, so the whole cache is
                // dropped before the new value is cached.
                ResetAppSettings();
                // Cache only: the new folder is not written to any store.
                SetRawValue("ContentFolder", value);
            }
        }

        public static string LicenseFolder
        {
            // Looked up under the key "License", not the property name; ModelsFolder likewise uses
            // "Models".
            get { return GetValue("License", System.IO.Path.Combine(ContentFolder, "License")); }
        }

        public static string ModelsFolder
        {
            get { return GetValue("Models", System.IO.Path.Combine(ContentFolder, "Models")); }
        }

        public static string ServicesAddress
        {
            get { return GetValue("ServicesAddress", DEFAULT_SERVICES_ADDRESS); }
        }

        public static bool Standalone
        {
            // True unless the server text starts with "http", which also covers "https:". A value
            // such as "server\instance", or an empty value, gives true.
            get { return !RepositoryServer.StartsWith(Uri.UriSchemeHttp); }
        }

        public static int RqlTimeout
        {
            get { return GetSetting("RqlTimeout", DefaultRqlTimeout); }
            set { SetSetting("RqlTimeout", value); }
        }

        public static int ImportTimeout
        {
            get { return GetSetting("ImportTimeout", DEFAULT_IMPORT_TIMEOUT); }
            set { SetSetting("ImportTimeout", value); }
        }

        public static int StorageTimeout
        {
            get { return GetSetting("StorageTimeout", DEFAULT_STORAGE_TIMEOUT); }
            set { SetSetting("StorageTimeout", value); }
        }

        public static System.Version CompatibilityVersion
        {
            // Version(string) needs at least two parts, so a stored "4" throws, while "4.6" parses
            // as major 4, minor 6.
            get { return new System.Version(GetValue("CompatibilityVersion", AppCompatibilityVersion)); }
        }

        public static WelraTro.Controls.AuthenticationMode AuthenticationMode
        {
            // Parsed through the generic GetSetting and TypeUtils.EnumParse. The setter stores the
            // member name, and only in the cache.
            get { return GetSetting("AuthenticationMode", WelraTro.Controls.AuthenticationMode.Windows); }
            set { SetSetting("AuthenticationMode", value.ToString()); }
        }

        public static string ApplicationUser
        {
            get
            {
                // An empty or missing ApplicationUser setting falls back to the qualified domain
                // user. Either way, the text is wrapped in UserCredentials and its DomainUser is
                // returned.
                string user = GetSetting("ApplicationUser");
                if (String.IsNullOrEmpty(user))
                    user = WelraTro.Toolkit.ADUtils.GetQualifiedDomainUser();
                Toolkit.Security.UserCredentials uc = new WelraTro.Toolkit.Security.UserCredentials(user);
                return uc.DomainUser;
            }
        }

        public static string UICulture
        {
            get { return GetSetting("UICulture", String.Empty); }
            // The setter persists for the current user rather than the local machine, mirrored in
            // a 64-bit process.
            set { SetUICulture(value, false); }
        }

        public static void SetUICulture(string culture, bool localMachine)
        {
            SetRawValue("UICulture", culture, localMachine, true, true);
        }

        public static string OEMReplace(string txt)
        {
            if (!_oemTitleSet)
            {
                // GetSetting(key) returns null rather than throwing when OEMTitle is unset, so
                // SetOEMTitle may receive null.
                OEMHelper.Instance.SetOEMTitle(Settings.GetSetting("OEMTitle"));
                _oemTitleSet = true;
            }
            return OEMHelper.Instance.Replace(txt);
        }

        #endregion

        #region Services Helpers

        /// <summary>
        /// URL templates built by appending page names directly to ServicesAddress, which therefore
        /// has to end with '/'. The {n} placeholders are in string.Format form; for example, Help
        /// takes language, topic and section in that order.
        /// </summary>
        public static class Services
        {
            public static string Address
            {
                get { return Settings.ServicesAddress; }
            }

            public static string Help
            {
                get { return Settings.ServicesAddress + "help.aspx?Language={0}&Topic={1}&Section={2}"; }
            }
            public static string GetExpressionTree
            {
                get { return Settings.ServicesAddress + "getexpressiontree.aspx?Id={0}"; }
            }

            public static string GetPackages
            {
                get { return Settings.ServicesAddress + "getpackages.aspx?Version={0}"; }
            }

            public static string GetDemoLicense
            {
                get { return Settings.ServicesAddress + "getlicense.aspx?ProductId={0}&Version={1}"; }
            }

            public static string GetLicense
            {
                get { return Settings.ServicesAddress + "getlicense.aspx?LicenseNumber={0}&Version={1}"; }
            }

            public static string LicenseService
            {
                get { return Settings.ServicesAddress + "LicenseService.asmx"; }
            }

            public static string LogService
            {
                get { return Settings.ServicesAddress + "LogService.asmx"; }
            }

            public static string BuyNowAddress
            {
                get { return "http://www.vendor.example/"; }
            }

            public static string BrowseReportsAddress
            {
                // Uses GetSetting with a default, so an empty stored value also yields the default
                // page.
                get { return Settings.GetSetting("ReportsAddress", DEFAULT_REPORTS_ADDRESS); }
            }
        }
        #endregion

        #region Cache Settings

        /// <summary>
        /// Each value is read through the cache on every access, so a changed store value takes
        /// effect only after ResetAppSettings. A non-numeric value throws FormatException.
        /// </summary>
        public static class CacheSettings
        {
            /// <summary>
            /// The duration models can be cached. In minutes.
            /// </summary>
            public static int ModelExpiration
            {
                get { return GetSetting("ModelExpiration", 60); }
            }

            /// <summary>
            /// The duration XmlSerializers can be cached. In minutes.
            /// </summary>
            public static int XmlSerializerExpiration
            {
                get { return GetSetting("XmlSerializerExpiration", 20); }
            }

            public static int SqlSchemaExpiration
            {
                get { return GetSetting("SqlSchemaExpiration", 3); }
            }

            public static int SqlDataExpiration
            {
                get { return GetSetting("SqlDataExpiration", 1); }
            }

            public static int RepositoryObjectsExpiration
            {
                get { return GetSetting("RepositoryObjectsExpiration", 15); }
            }
        }
        #endregion

        #region Settings API

        /// <summary>
        /// Returns null, not SettingsException, when the key is absent. GetConfigValue still throws
        /// ConfigurationErrorsException if the config section itself is missing.
        /// </summary>
        public static string GetSetting(string key)
        {
            return GetValue(key, false);
        }

        /// <summary>
        /// An empty stored value counts as unset and yields defaultValue.
        /// </summary>
        public static string GetSetting(string key, string defaultValue)
        {
            string value = GetValue(key, false);
            if (!String.IsNullOrEmpty(value))
                return value;
            return defaultValue;
        }

        /// <summary>
        /// Convert.ToInt32 parses with the current culture and throws FormatException on text such
        /// as "5m"; only a missing or empty value yields defaultValue.
        /// </summary>
        public static int GetSetting(string key, int defaultValue)
        {
            string value = GetValue(key, false);
            if (!String.IsNullOrEmpty(value))
                return Convert.ToInt32(value);
            return defaultValue;
        }

        /// <summary>
        /// Parsed with the invariant culture, so "2.5" means two and a half whatever the system
        /// locale.
        /// </summary>
        public static double GetSetting(string key, double defaultValue)
        {
            string value = GetValue(key, false);
            if (!String.IsNullOrEmpty(value))
                return Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture);
            return defaultValue;
        }

        /// <summary>
        /// Convert.ToBoolean accepts "True" or "false" in any case and throws FormatException on
        /// "1" or "yes".
        /// </summary>
        public static bool GetSetting(string key, bool defaultValue)
        {
            string value = GetValue(key, false);
            if (!String.IsNullOrEmpty(value))
                return Convert.ToBoolean(value);
            return defaultValue;
        }

        public static T GetSetting<T>(string key, T defaultValue) where T : struct
        {
            // The raw value may be null here; missing-value and parse handling rest on
            // TypeUtils.EnumParse.
            return WelraTro.Toolkit.TypeUtils.EnumParse(GetValue(key, false), defaultValue);
        }

        /// <summary>
        /// Overloads without a persist flag only update the cache. Numbers and booleans are
        /// formatted with the invariant culture, so 1234 is stored as "1234" without group
        /// separators and true as "True".
        /// </summary>
        public static void SetSetting(string key, int value)
        {
            SetSetting(key, value, false);
        }

        public static void SetSetting(string key, int value, bool persist)
        {
            SetSetting(key, value.ToString(System.Globalization.CultureInfo.InvariantCulture), persist);
        }

        public static void SetSetting(string key, bool value)
        {
            SetSetting(key, value, false);
        }

        public static void SetSetting(string key, bool value, bool persist)
        {
            SetSetting(key, value.ToString(System.Globalization.CultureInfo.InvariantCulture), persist);
        }

        public static void SetSetting(string key, string value)
        {
            SetSetting(key, value, false);
        }

        /// <summary>
        /// A null object becomes a null string; when persisted to the registry, that deletes the
        /// value.
        /// </summary>
        public static void SetSetting(string key, object value, bool persist)
        {
            SetSetting(key, value == null ? null : value.ToString(), persist);
        }

        /// <summary>
        /// Persisting through this overload writes to HKEY_LOCAL_MACHINE and its mirror. The
        /// four-argument overloads allow a per-user write.
        /// </summary>
        public static void SetSetting(string key, string value, bool persist)
        {
            SetRawValue(key, value, true, persist, true);
        }

        public static void SetSetting(string key, string value, bool persist, bool localMachine)
        {
            // The mirror follows localMachine, so a per-user write touches only the main settings
            // key.
            SetRawValue(key, value, localMachine, persist, localMachine);
        }

        public static void SetSetting(string key, bool value, bool persist, bool localMachine)
        {
            SetRawValue(key, value.ToString(System.Globalization.CultureInfo.InvariantCulture), localMachine, persist, localMachine);
        }

        /// <summary>
        /// Structs such as enums are stored by their ToString text, and only in the cache.
        /// </summary>
        public static void SetSetting<T>(string key, T value) where T : struct
        {
            SetSetting(key, (object)value, false);
        }

        /// <summary>
        /// Replaces %name% tokens in string.
        /// </summary>
        public static string ReplaceSettings(string str)
        {
            // Uses the shared AppSettingsReplacer, so tokens resolve against the current stores
            // and Settings properties through its indexer.
            return _replacer.Replace(str);
        }

        /// <summary>
        /// Binds a StringTemplate with two tokens. Config is resolved per key through this class's
        /// indexer, and MachineName is fixed at construction. After expansion, a result starting
        /// with ~ has each ~ replaced by GetBasePath(), so "~\Reports" becomes the My Documents
        /// path plus "\Reports" when BasePath is unset.
        /// </summary>
        private sealed class AppSettingsReplacer : Toolkit.IStringReplacer
        {
            private readonly Toolkit.StringTemplate.StringTemplate _st = new Toolkit.StringTemplate.StringTemplate(null, true);

#pragma warning disable CA1822 // Mark members as static
            public string TokenName
            {
                get { return "Config"; }
            }
#pragma warning restore CA1822 // Mark members as static

            internal AppSettingsReplacer()
            {
                this._st.AddToken(this.TokenName, this, true);
                this._st.AddToken("MachineName", Environment.MachineName);
            }

            public string Replace(string expression)
            {
                string str = this._st.Replace(expression);

                // update relative paths
                if (str != null && str.StartsWith("~"))
                {
                    str = str.Replace("~", GetBasePath());
                }

                return str;
            }

            public string Replace(string expression, Func<string, string> additionalValuesParser)
            {
                // Always throws NotSupportedException; Settings calls only the single-argument
                // Replace.
                throw new NotSupportedException();
            }

            /// <summary>
            /// A token resolves first to the raw stored value, including an empty string, returned
            /// without expanding its own tokens. Next it tries a public static string property of
            /// Settings with that exact name, such as ReportsFolder, whose getter does expand.
            /// Otherwise it throws SettingsException.
            /// </summary>
            public string this[string key]
            {
                get
                {
                    string value = Settings.GetRawValue(key);
                    if (value != null) return value; // do not replace again

                    // lets see if there are properties with this name
                    System.Reflection.PropertyInfo pi = typeof(Settings).GetProperty(key, typeof(string));
                    if (pi != null) return (string)pi.GetValue(null, null);

                    throw new SettingsException("Setting not found: '" + key + "'");
                }
            }
        }
        #endregion

        #region Config Helpers

        private static System.Configuration.ConfigurationSection GetSection(string name)
        {
            // The null-conditional makes a missing section group produce the same missing-section
            // error as a missing section.
            System.Configuration.ConfigurationSection section = Configuration.GetSectionGroup("WelraTro.Reporting")?.Sections[name];
            if (section == null)
                throw new System.Configuration.ConfigurationErrorsException("The .config file is missing the configuration section '" + name + "'");
            // Protected sections are decrypted in memory so their values can be read.
            if (section.SectionInformation.IsProtected)
                section.SectionInformation.UnprotectSection();
            return section;
        }

        private static string GetValue(string key)
        {
            return GetValue(key, true);
        }

        private static string GetValue(string key, bool throwException)
        {
            string val = GetValue(key, null);
            if (val == null && throwException)
                throw new SettingsException(string.Format("Setting not found: '{0}'", key));
            return val;
        }

        /// <summary>
        /// The miss is rechecked inside the lock, so when two threads resolve a key at once, the
        /// first value added wins. Defaults are never cached: a cached null or empty value returns
        /// the caller's defaultValue on each call, so callers may pass different defaults for one
        /// key.
        /// </summary>
        private static string GetValue(string key, string defaultValue)
        {
            string value = null;
            if (_appSettingsCache.ContainsKey(key))
                value = _appSettingsCache[key];
            else
            {
                // Expansion happens once, before caching; cached values are already expanded.
                value = GetRawValue(key);
                if (value != null)
                    value = ReplaceSettings(value);
                lock (Lock)
                {
                    if (!_appSettingsCache.ContainsKey(key))
                        _appSettingsCache.Add(key, value);
                }
            }

            if (!String.IsNullOrEmpty(value))
                return value;
            return defaultValue;
        }

        /// <summary>
        /// Throws ConfigurationErrorsException through GetSection when the appSettings section is
        /// missing; a missing key returns null.
        /// </summary>
        private static string GetConfigValue(string key)
        {
            System.Configuration.AppSettingsSection section = AppSettingsSection;
            System.Configuration.KeyValueConfigurationElement setting = section.Settings[key];
            if (setting != null)
                return setting.Value;
            return null;
        }

        /// <summary>
        /// Returns unexpanded text. An empty value in one store falls through to the next, so an
        /// empty environment variable does not hide a registry value. Only the config file can
        /// yield an empty string.
        /// </summary>
        private static string GetRawValue(string key)
        {
            string value = GetEnvironmentSetting(key);
            if (String.IsNullOrEmpty(value))
            {
                value = GetRegistrySetting(key);
                if (String.IsNullOrEmpty(value))
                {
                    value = GetWowRegistryString(key);
                    if (String.IsNullOrEmpty(value))
                        value = GetConfigValue(key);
                }
            }
            return value;
        }

        private static void SetValue(string key, string value)
        {
            // Expands before caching, matching what GetValue would cache for the same raw text.
            _appSettingsCache[key] = ReplaceSettings(value);
        }

        /// <summary>
        /// Both short overloads pass persist false, so they only update the cache, and localMachine
        /// has no effect.
        /// </summary>
        private static void SetRawValue(string key, string value)
        {
            SetRawValue(key, value, false);
        }

        private static void SetRawValue(string key, string value, bool localMachine)
        {
            SetRawValue(key, value, localMachine, false, false);
        }

        private static void SetRawValue(string key, string value, bool localMachine, bool persist, bool wowMirror)
        {
            if (persist)
            {
                // An environment variable wins on read, so writing the registry alone would stay
                // hidden behind it. In that case only the variable is updated and the registry is
                // left untouched.
                if (!String.IsNullOrEmpty(GetEnvironmentSetting(key)))
                    SetEnvironmentSetting(key, value);
                else
                {
                    SetRegistrySetting(key, value, localMachine);
                    if (wowMirror)
                        SetWowRegistrySetting(key, value, localMachine);
                }
            }
            // Runs even without persisting, so the value stays visible in this process until
            // ResetAppSettings.
            SetValue(key, value);
        }

        #endregion

        #region Environment Helpers

        /// <summary>
        /// The user-level variable is preferred; the process-level one is consulted only when no
        /// user value exists.
        /// </summary>
        public static string GetEnvironmentSetting(string key)
        {
            try
            {
                // The key is upper-cased with the current culture and prefixed, for example
                // "RqlTimeout" becomes "WELRATRO_RQLTIMEOUT". Any failure, including a null key,
                // reads as unset.
                return Environment.GetEnvironmentVariable("WELRATRO_" + key.ToUpper(), EnvironmentVariableTarget.User) ?? Environment.GetEnvironmentVariable("WELRATRO_" + key.ToUpper());
            }
            catch
            {
                return null;
            }
        }

        public static void SetEnvironmentSetting(string key, string value)
        {
            // Writes the user-level variable, which the getter reads first, so the change shows at
            // once. The current process environment is not changed, and a null value removes the
            // variable.
            Environment.SetEnvironmentVariable("WELRATRO_" + key.ToUpper(), value, EnvironmentVariableTarget.User);
        }
        #endregion

        #region Registry Helpers

        // HKEY_CURRENT_USER first, then HKEY_LOCAL_MACHINE. Returns null if no entry is found
        private static string GetRegistrySetting(string name)
        {
            return GetRegistryString(REGISTRY_SETTINGS, name);
        }

        private static string GetWowRegistryString(string name)
        {
            // Only a 64-bit process on a 64-bit system reads the Wow6432Node copy. Other processes
            // get null and move on to the config file.
            if (Environment.Is64BitOperatingSystem && Environment.Is64BitProcess)
                return GetRegistryString(REGISTRY_WOWSETTINGS, name);
            return null;
        }

        private static void SetRegistrySetting(string name, string value, bool localMachine)
        {
            SetRegistryString(REGISTRY_SETTINGS, name, value, localMachine);
        }

        private static void SetWowRegistrySetting(string name, string value, bool localMachine)
        {
            if (Environment.Is64BitOperatingSystem && Environment.Is64BitProcess)
                SetRegistryString(REGISTRY_WOWSETTINGS, name, value, localMachine);
        }

        /// <summary>
        /// Each hive is opened, read and closed in turn, and an empty HKEY_CURRENT_USER value falls
        /// through to HKEY_LOCAL_MACHINE. The cast requires a string value: a DWORD stored under
        /// the name throws InvalidCastException.
        /// </summary>
        private static string GetRegistryString(string regPath, string name)
        {
            string result = null;
            Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(regPath);
            if (regKey != null)
            {
                result = (string)regKey.GetValue(name);
                regKey.Close();
            }
            if (String.IsNullOrEmpty(result))
            {
                regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(regPath);
                if (regKey != null)
                {
                    result = (string)regKey.GetValue(name);
                    regKey.Close();
                }
            }
            return result;
        }

        /// <summary>
        /// CreateSubKey opens or creates the key path, and writing HKEY_LOCAL_MACHINE generally
        /// needs administrative rights. A null value deletes the named value, and a value that is
        /// already absent raises no error.
        /// </summary>
        private static void SetRegistryString(string regPath, string name, string value, bool localMachine)
        {
            Microsoft.Win32.RegistryKey regKey = localMachine
                ? Microsoft.Win32.Registry.LocalMachine.CreateSubKey(regPath)
                : Microsoft.Win32.Registry.CurrentUser.CreateSubKey(regPath);
            if (regKey != null)
            {
                if (value != null)
                    regKey.SetValue(name, value, Microsoft.Win32.RegistryValueKind.String);
                else
                    regKey.DeleteValue(name, false);
                regKey.Close();
            }
        }
        #endregion

        #region Public Helpers

        public static Guid GetLicenseNumber(string productId)
        {
            // Reads the licenses key, current user first, then local machine. Parsing, including a
            // missing entry, is left to TypeUtils.GuidParse.
            return WelraTro.Toolkit.TypeUtils.GuidParse(GetRegistryString(REGISTRY_LICENSES, productId));
        }

        public static void SetLicenseNumber(string productId, Guid licenseNumber)
        {
            // Stored per user only, as the Guid's default hyphenated text.
            SetRegistryString(REGISTRY_LICENSES, productId, licenseNumber.ToString(), false);
        }

        public static string DocumentBaseFolder
        {
            get
            {
                // Registry only, bypassing environment variables, the config file and the cache. A
                // blank or whitespace value falls back to the user's Documents folder.
                string value = GetRegistryString(REGISTRY_SETTINGS, "DocumentBaseFolder");
                if (!String.IsNullOrWhiteSpace(value))
                    return value;
                return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            set { SetRegistryString(REGISTRY_SETTINGS, "DocumentBaseFolder", value, false); }
        }

        public static string LibraryBaseFolder
        {
            get
            {
                string value = GetRegistryString(REGISTRY_SETTINGS, "LibraryBaseFolder");
                if (!String.IsNullOrWhiteSpace(value))
                    return value;
                // Falls back to ReportsFolder, which in turn needs ContentFolder when
                // ReportsFolder has no value.
                return Settings.ReportsFolder;
            }
            set { SetRegistryString(REGISTRY_SETTINGS, "LibraryBaseFolder", value, false); }
        }

        public static string EngineIsolationLevel
        {
            get { return GetRegistryString(REGISTRY_SETTINGS, "EngineIsolationLevel"); }
            // Unlike the other direct registry setters, this writes to HKEY_LOCAL_MACHINE; the
            // getter returns null when unset.
            set { SetRegistryString(REGISTRY_SETTINGS, "EngineIsolationLevel", value, true); }
        }

        #region SMTP Settings

        public static string SmtpServer
        {
            get { return GetRegistryString(REGISTRY_SETTINGS, "SmtpServer"); }
            set { SetRegistryString(REGISTRY_SETTINGS, "SmtpServer", value, false); }
        }

        public static int SmtpPort
        {
            get
            {
                int value;
                string strValue = GetRegistryString(REGISTRY_SETTINGS, "SmtpPort");
                // Missing, non-numeric, zero or negative values all give 25.
                if (!int.TryParse(strValue, out value) || value <= 0)
                    return 25;
                return value;
            }
            set { SetRegistryString(REGISTRY_SETTINGS, "SmtpPort", value.ToString(), false); }
        }

        public static string SmtpUser
        {
            get { return GetRegistryString(REGISTRY_SETTINGS, "SmtpUser"); }
            set { SetRegistryString(REGISTRY_SETTINGS, "SmtpUser", value, false); }
        }

        public static string SmtpPassword
        {
            // Stored in scrambled form through Toolkit.Crypto; the getter unscrambles what the
            // setter wrote.
            get { return WelraTro.Toolkit.Crypto.Unscramble(GetRegistryString(REGISTRY_SETTINGS, "SmtpPassword")); }
            set { SetRegistryString(REGISTRY_SETTINGS, "SmtpPassword", WelraTro.Toolkit.Crypto.Scramble(value), false); }
        }

        public static bool SmtpEnableSsl
        {
            // bool.ToString writes "True", and reading compares case-insensitively with "true", so
            // any other or missing value reads as false.
            get { return "true".Equals(GetRegistryString(REGISTRY_SETTINGS, "SmtpEnableSsl"), StringComparison.OrdinalIgnoreCase); }
            set { SetRegistryString(REGISTRY_SETTINGS, "SmtpEnableSsl", value.ToString(), false); }
        }

        public static bool SmtpDefaultCredentials
        {
            get { return "true".Equals(GetRegistryString(REGISTRY_SETTINGS, "SmtpDefaultCredentials"), StringComparison.OrdinalIgnoreCase); }
            set { SetRegistryString(REGISTRY_SETTINGS, "SmtpDefaultCredentials", value.ToString(), false); }
        }

        public static int SmtpTimeout
        {
            get
            {
                int value;
                string strValue = GetRegistryString(REGISTRY_SETTINGS, "SmtpTimeout");
                // Clamped from below: a missing value, "10" or "30" all give 30, while "45" gives
                // 45.
                if (!int.TryParse(strValue, out value) || value <= 30)
                    return 30;
                return value;
            }
            set { SetRegistryString(REGISTRY_SETTINGS, "SmtpTimeout", value.ToString(), false); }
        }

        #endregion

        #region Trace

        public static bool TraceShowRql
        {
            // Uses the same "True"/"False" text storage as the SMTP flags.
            get { return "true".Equals(GetRegistryString(REGISTRY_SETTINGS, "TraceShowRql"), StringComparison.OrdinalIgnoreCase); }
            set { SetRegistryString(REGISTRY_SETTINGS, "TraceShowRql", value.ToString(), false); }
        }
        public static bool TraceShowSql
        {
            get { return "true".Equals(GetRegistryString(REGISTRY_SETTINGS, "TraceShowSql"), StringComparison.OrdinalIgnoreCase); }
            set { SetRegistryString(REGISTRY_SETTINGS, "TraceShowSql", value.ToString(), false); }
        }

        #endregion

        #region recent

        public static string GetRecent(string name, string defaultValue = null)
        {
            // Only a missing value yields defaultValue; a stored empty string is returned as is.
            return GetRegistryString(REGISTRY_RECENT, name) ?? defaultValue;
        }

        public static void SetRecent(string name, string value)
        {
            // Per user only; a null value deletes the entry.
            SetRegistryString(REGISTRY_RECENT, name, value, false);
        }

        #endregion


        public static WelraTro.Toolkit.IStringReplacer GetReplacer()
        {
            // Returns the same instance ReplaceSettings uses, so its tokens follow the current
            // settings.
            return _replacer;
        }

        public static void ResetAppSettings()
        {
            // Clearing also discards values held only in memory, such as a set ContentFolder or
            // non-persisted SetSetting writes. The next read goes back to the stores.
            lock (Lock)
            {
                _appSettingsCache.Clear();
            }
        }

        public static void Save()
        {
            // Writes only modified sections, without forcing unchanged ones to be saved.
            Settings.Configuration.Save(System.Configuration.ConfigurationSaveMode.Modified, false);
        }

        public static void Save(System.Configuration.ConfigurationSaveMode saveMode, bool encryptSensitive)
        {
            Settings.Configuration.Save(saveMode);
        }
        #endregion

        #region Client Helpers

        public static string GetBasePath()
        {
            if (!String.IsNullOrEmpty(BasePath)) return BasePath;
            return WelraTro.Toolkit.MiscUtils.MyDocumentsPath;
        }
        #endregion
    }
}
