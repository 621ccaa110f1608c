/*
 * Keeps per-user report player settings in an XML file: service history, docking sides, proxy,
 * free-form custom values, per-model module visibility and saved credentials. LoadSettings reads
 * the file, or starts fresh when it is missing or unreadable, migrates version 1.0 passwords,
 * stamps the current version and remembers the path so Save can write back to it. Before each
 * write, Validate clears credentials the user chose not to keep and prunes parameter history.
 * Passwords live only in EncryptedPassword fields, written by Encrypt and read by Decrypt, which
 * also accepts older scrambled or keyed values.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;
using WelraTro.Controls;
using WelraTro.Reporting.Report.Definition;
using WelraTro.Toolkit;


namespace WelraTro.ReportPlayer
{
    public class HistorySettings
    {
        /// <summary>
        /// LoadSettings writes this into every loaded object; a file with no Version attribute
        /// reads back as "1.0" and is migrated.
        /// </summary>
        public const string CurrentVersion = "1.2";

        [XmlAttribute]
        public string Version
        {
            // A missing or empty attribute means the file predates versioning, so it is treated as
            // "1.0".
            get
            {
                if (!string.IsNullOrEmpty(m_version))
                    return m_version;
                return "1.0";
            }
            set { m_version = value; }
        }
        private string m_version;
        private string m_filePath;

        [XmlIgnore]
        public string DefaultService { get; set; }

        private string m_defaultService = string.Empty;
        private string m_currentService = string.Empty;

        public DockingStyle DesignDockStyle { get; set; } = DockingStyle.Left;

        public DockingStyle DockStyle { get; set; } = DockingStyle.Right;

        /// <summary>
        /// Has no setter, so XmlSerializer fills the existing collection instead of replacing it.
        /// </summary>
        public StringCollection ServiceHistory { get; } = new StringCollection();
        public ProxySettings ProxySettings { get; set; } = new ProxySettings();
        public CustomSettingsCollection CustomSettings { get; set; } = new CustomSettingsCollection();

        [XmlArrayItem("Model")]
        public ModelsHistoryCollection ModelsHistory { get; set; } = new ModelsHistoryCollection();

        public ParametersHistoryCollection ParametersHistory { get; set; } = new ParametersHistoryCollection();

        /// <summary>
        /// Reads fall back to m_defaultService when no current service has been set.
        /// </summary>
        public string CurrentService
        {
            get
            {
                if (!string.IsNullOrEmpty(m_currentService))
                    return m_currentService;
                return m_defaultService;
            }
            set
            {
                m_currentService = value;
                // Each distinct service is recorded once: setting "A" twice adds one entry, and
                // empty values or the default service add none.
                if (!string.IsNullOrEmpty(value) && value != m_defaultService && !ServiceHistory.Contains(value))
                {
                    ServiceHistory.Add(value);
                }
            }
        }

        public string CurrentUser { get; set; }

        [XmlIgnore]
        public string CurrentUserDisplayName { get; set; }

        public string CurrentTenant { get; set; }

        public AuthenticationMode CurrentAuthenticationMode { get; set; }

        public bool RememberCredentials { get; set; }

        public bool AutoConnect { get; set; }

        public string EncryptedPassword { get; set; }

        [XmlIgnore]
        public string CurrentPassword
        {
            // An empty stored value short-circuits to empty text without calling Decrypt; the
            // setter stores whatever Encrypt returns, so empty stays empty.
            get { return string.IsNullOrEmpty(EncryptedPassword) ? string.Empty : Decrypt(EncryptedPassword); }
            set { EncryptedPassword = Encrypt(value); }
        }

        public void Save()
        {
            SaveSettings(this);
        }

        /// <summary>
        /// Never returns null: a missing file or a read error yields a new default object, with the
        /// error logged.
        /// </summary>
        public static HistorySettings LoadSettings(string filePath)
        {
            HistorySettings sc = null;

            try
            {
                if (File.Exists(filePath))
                {
                    sc = XmlUtils.Deserialize<HistorySettings>(filePath);
                }
            }
            catch (Exception ex)
            {
                Logger.Global.LogError("Error reading HistorySettings from file: " + filePath, ex);
            }

            if (sc == null)
            {
                sc = new HistorySettings();
            }

            // Must run before Version is overwritten below, or the check would never match. The
            // stored values are decrypted with the assembly key, then assigned through the
            // setters, which re-encrypt them with Encrypt; an exception from GetTransformKey is
            // not caught here.
            if (sc.Version == "1.0")
            {
                // migrate data from 1.0 to 1.1
                sc.CurrentPassword = Crypto.Decrypt(sc.EncryptedPassword, GetTransformKey());
                sc.ProxySettings.Password = Crypto.Decrypt(sc.ProxySettings.EncryptedPassword, GetTransformKey());
            }

            sc.Version = CurrentVersion;
            // Lets Save and the one-argument SaveSettings write back to the same file; an object
            // built with new has no path until loaded.
            sc.m_filePath = filePath;

            return sc;
        }

        /// <summary>
        /// A null settings object is ignored.
        /// </summary>
        public static void SaveSettings(HistorySettings settings)
        {
            if (settings != null)
            {
                SaveSettings(settings, settings.m_filePath);
            }
        }

        /// <summary>
        /// Any failure, including a null or invalid path or a directory that cannot be created, is
        /// logged, not thrown.
        /// </summary>
        public static void SaveSettings(HistorySettings settings, string filePath)
        {
            try
            {
                if (!Directory.Exists(Path.GetDirectoryName(filePath)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                }

                // Validate changes the live object, so cleared credentials are also gone from
                // memory after saving.
                settings.Validate();

                XmlUtils.Serialize(settings, filePath);
            }
            catch (Exception ex)
            {
                Logger.Global.LogError("Error writing HistorySettings to file: " + filePath, ex);
            }
        }

        /// <summary>
        /// With RememberCredentials false, user and password are both cleared; with it true but
        /// AutoConnect false, the user name is kept and only the password is cleared.
        /// </summary>
        private void Validate()
        {
            if (!RememberCredentials)
            {
                CurrentUser = string.Empty;
                CurrentPassword = string.Empty;
            }

            if (!AutoConnect)
            {
                CurrentPassword = string.Empty;
            }

            ParametersHistory.CleanExpiredEntries();
        }

        /// <summary>
        /// Null or empty text is returned as is; otherwise UTF-8 bytes are protected for the
        /// current Windows user and Base64-encoded.
        /// </summary>
        public static string Encrypt(string text)
        {
            // Protected for the current user, so only that user can read it back.
            return string.IsNullOrEmpty(text) ? text : Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(text), null, DataProtectionScope.CurrentUser));
        }

        /// <summary>
        /// Tries three readings in turn: data-protection unprotect, then Unscramble, then the
        /// assembly-keyed Decrypt when Unscramble leaves the text unchanged.
        /// </summary>
        public static string Decrypt(string text)
        {
            try
            {
                return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(text), null, DataProtectionScope.CurrentUser));
            }
            catch (Exception ex) when (ex is FormatException || ex is CryptographicException)
            {
                // Not protected: a value written before, scrambled or keyed, is read below.
            }

            try
            {
                var result = Crypto.Unscramble(text);

                if (result == text)     // no change, try legacy method
                    result = Crypto.Decrypt(text, GetTransformKey());

                return result;
            }
            catch (Exception ex)
            {
                Logger.Global.LogWarning("Unable to Decrypt value.", ex); // fallback on returning imported text.
                return text;
            }
        }

        /// <summary>
        /// Throws when the assembly has no GUID, so callers depend on it being set.
        /// </summary>
        private static string  GetTransformKey()
        {
            var key = AssemblyUtils.AssemblyGuid;

            if (string.IsNullOrEmpty(key))
            {
                throw new InvalidOperationException("Missing assembly GUID.");
            };

            return key;
        }
    }

    /// <summary>
    /// Password mirrors HistorySettings.CurrentPassword: only the encrypted form is serialized.
    /// </summary>
    public class ProxySettings
    {
        [XmlAttribute]
        public bool UseProxy { get; set; }
        public string Address { get; set; }
        public int    Port { get; set; }
        public string User { get; set; }
        public string EncryptedPassword { get; set; }
        public bool   BypassLocal { get; set; }

        [XmlIgnore]
        public string Password
        {
            get { return string.IsNullOrEmpty(EncryptedPassword) ? string.Empty : HistorySettings.Decrypt(EncryptedPassword); }
            set { EncryptedPassword = HistorySettings.Encrypt(value); }
        }

        public ProxySettings()
        {
        }

        /// <summary>
        /// Copies the encrypted password as stored, with no decrypt or re-encrypt step.
        /// </summary>
        public ProxySettings(ProxySettings src)
        {
            UseProxy          = src.UseProxy;
            Address           = src.Address;
            Port              = src.Port;
            User              = src.User;
            EncryptedPassword = src.EncryptedPassword;
            BypassLocal       = src.BypassLocal;
        }
    }

    /// <summary>
    /// Every value is held as a string; the typed getters parse it and return the caller's default
    /// when the key is absent.
    /// </summary>
    public class CustomSettingsCollection : SerializableDictionary<string, string>
    {
        public CustomSettingsCollection()
        {
        }

        public void SetValue(string key, string value)
        {
            this[key] = value;
        }

        public void SetValue(string key, bool value)
        {
            this[key] = value.ToString();
        }

        public void SetValue(string key, int value)
        {
            // Invariant culture keeps the stored text the same whatever the machine's regional
            // settings.
            this[key] = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        public string GetString(string key)
        {
            return GetString(key, string.Empty);
        }

        public string GetString(string key, string defaultValue)
        {
            if (!ContainsKey(key))
                return defaultValue;
            
            return this[key];
        }

        public bool GetBool(string key)
        {
            return GetBool(key, false);
        }

        public bool GetBool(string key, bool defaultValue)
        {
            if (!ContainsKey(key))
                return defaultValue;

            return TypeUtils.BoolParse(this[key], defaultValue);
        }

        /// <summary>
        /// Without a default, a missing or unparsable value returns -1.
        /// </summary>
        public int GetInt(string key)
        {
            return GetInt(key, -1);
        }

        public int GetInt(string key, int defaultValue)
        {
            if (!ContainsKey(key))
                return defaultValue;

            int value;

            // Text that does not parse falls back to the default: "12" gives 12, "abc" gives
            // defaultValue.
            if (int.TryParse(this[key], System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out value))
                return value;

            return defaultValue;
        }
    }

    /// <summary>
    /// Looked up in its collection by Id, exposed through INamedObject.Name as the Guid's string
    /// form.
    /// </summary>
    public class ModelHistory : INamedObject
    {
        [XmlAttribute]
        public Guid Id { get; set; }
        public string Dictionary { get; set; }

        [XmlArrayItem("Module")]
        public ModuleSettingsCollection ModulesSettings
        {
            get { return m_modulesSettings; }
            set { m_modulesSettings = value; }
        }
        private ModuleSettingsCollection m_modulesSettings = new ModuleSettingsCollection();

        public ModelHistory()
        {
        }

        public ModelHistory(Guid modelId) : this(modelId, null)
        {
        }

        public ModelHistory(Guid modelId, string dictionary)
        {
            Id         = modelId;
            Dictionary = dictionary;
        }

        string INamedObject.Name
        {
            get { return Id.ToString(); }
        }

    }

    public class ModelsHistoryCollection : NamedList<ModelHistory>
    {
        public ModelsHistoryCollection()
        {
        }

        /// <summary>
        /// Reading an unknown id adds an empty ModelHistory, so a lookup alone grows the collection
        /// and the saved file.
        /// </summary>
        public new ModelHistory this[Guid id]
        {
            get
            {
                if (!Contains(id.ToString()))
                {
                    Add(new ModelHistory(id));
                }

                return this[id.ToString()];
            }
        }
    }

    public class ModuleSettings : INamedObject
    {
        [XmlAttribute]
        public string Key { get; set; }
        public bool   Visible { get; set; }

        string INamedObject.Name
        {
            get { return Key; }
        }
    }

    public class ModuleSettingsCollection : NamedList<ModuleSettings>
    {
        /// <summary>
        /// An unknown key gets a new visible entry that is not added, so changes to it are lost
        /// unless it is added to the collection.
        /// </summary>
        public new ModuleSettings this[string key]
        {
            get 
            { 
                if (Contains(key))
                {
                    return base[key]; 
                }
                else
                {
                    return new ModuleSettings { Key = key, Visible = true };
                }
            }
        }

        /// <summary>
        /// Items passed here are stored only when hidden, so a module with no entry is visible and
        /// the saved list holds hidden modules alone.
        /// </summary>
        protected override void InternalAdd(ModuleSettings item)
        {
            if (!item.Visible)     // only keep modules set to not visible
            {
                base.InternalAdd(item);
            }
        }

        public ModuleSettingsCollection()
        {
        }
    }
}
