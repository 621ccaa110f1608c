/*
 * Keeps, as XML, a file path for each report id. LoadSettings reads the file when it exists, falls
 * back to an empty instance when it is absent or unreadable, logging the error, and remembers the
 * path. SaveSettings writes back to that path, creating the folder first. ReportFileMappings is a
 * named list keyed by the Guid's string form.
 */
using WelraTro.Toolkit;
using System;
using System.IO;
using System.Xml.Serialization;

namespace WelraTro.ReportDesigner.Shared
{
    public class FileMappings
    {
        /// <summary>
        /// Private, so XmlSerializer leaves it out; LoadSettings sets it after reading so a later
        /// save goes to the same file.
        /// </summary>
        private string FilePath { get; set; }

        public ReportFileMappings ReportFileMappings { get; } = new ReportFileMappings();

        public static FileMappings LoadSettings(string filePath)
        {
            FileMappings settings = null;

            try
            {
                if (File.Exists(filePath))
                {
                    settings = XmlUtils.Deserialize<FileMappings>(filePath);
                }
            }
            catch (Exception ex)
            {
                Logger.Global.LogError("Error reading FileMappings from file: " + filePath, ex);
            }

            if (settings == null) settings = new FileMappings();
            settings.FilePath = filePath;

            return settings;
        }

        public static void SaveSettings(FileMappings settings)
        {
            if (settings != null)
            {
                SaveSettings(settings, settings.FilePath);
            }
        }

        private static void SaveSettings(FileMappings settings, string filePath)
        {
            try
            {
                // Any error here or in Serialize is logged and swallowed, so callers cannot tell
                // that a save failed.
                if (!Directory.Exists(Path.GetDirectoryName(filePath)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                }

                XmlUtils.Serialize(settings, filePath);
            }
            catch (Exception ex)
            {
                Logger.Global.LogError("Error writing FileMappings to file: " + filePath, ex);
            }
        }
    }

    [XmlRoot("Mapping")]
    public class ReportFileMapping : INamedObject
    {
        [XmlAttribute]
        public Guid ReportId { get; set; } // INamedObject.Name will return this, we don't want duplicate nodes for
                                           // ReportId to be added to the XML (we want it as an attribute instead).

        public string FilePath { get; set; }

        string INamedObject.Name => ReportId.ToString();
    }

    public class ReportFileMappings : NamedList<ReportFileMapping>
    {
        /// <summary>
        /// A lookup never misses: an unknown id first gets a new mapping with a null FilePath, so
        /// reading changes the list and the next save writes that entry.
        /// </summary>
        public ReportFileMapping this[Guid id]
        {
            get
            {
                if (!Contains(id.ToString()))
                {
                    Add(new ReportFileMapping { ReportId = id });
                }
                return base[id.ToString()];
            }
        }
    }
}
