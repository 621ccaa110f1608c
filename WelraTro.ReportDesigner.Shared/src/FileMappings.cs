/*
 * Stores a mapping from report ids to file paths as XML. LoadSettings reads the file if it exists.
 * On a missing file, a null result or any read error, it logs the error and falls back to an empty
 * instance. In every case it records the path, so the public SaveSettings can write back to the
 * same place. Saving creates the folder when needed and logs failures instead of throwing. The
 * ReportFileMappings indexer adds an entry the first time an unknown id is read.
 */
using WelraTro.Toolkit;
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace WelraTro.ReportDesigner.Shared
{
   public class FileMappings
   {

      #region Private Props

      /// <summary>
      /// Only LoadSettings sets this. SaveSettings(settings) relies on it, so an instance built
      /// with new has no path to save to.
      /// </summary>
      private string FilePath { get; set; }

      #endregion
      #region Public Static Functions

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

         if (settings == null)
         {
            settings = new FileMappings();
         }

         // This is set after the fallback, so even a freshly created instance saves to the path it
         // was asked to load from.
         settings.FilePath = filePath;

         return settings;
      }

      public static void SaveSettings(FileMappings settings)
      {
         // A null instance is ignored without logging.
         if (settings != null)
         {
            SaveSettings(settings, settings.FilePath);
         }
      }

      #endregion
      #region Private Static Functions

      private static void SaveSettings(FileMappings settings, string filePath)
      {
         try
         {
            // Creating the folder first lets the first save succeed before the settings folder
            // exists.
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

      #endregion

      public ReportFileMappings ReportFileMappings { get; } = new ReportFileMappings();
   }

   [XmlRoot("Mapping")]
   public class ReportFileMapping : INamedObject
   {
      [XmlAttribute]
      public Guid ReportId { get; set; }
      public String FilePath { get; set; }

      /// <summary>
      /// The name is the Guid's string form, which is the same key the indexer passes to Contains
      /// and to the base indexer.
      /// </summary>
      string INamedObject.Name => ReportId.ToString();
   }

   public class ReportFileMappings : NamedList<ReportFileMapping>
   {      
      /// <summary>
      /// This hides the base indexer for Guid keys. Reading an id that is not present adds a new
      /// mapping with only ReportId set, so a plain read can grow the list.
      /// </summary>
      public new ReportFileMapping this[Guid id]
      {
         get
         {
            if (!this.Contains(id.ToString()))
            {
               this.Add(new ReportFileMapping() { ReportId = id });
            }
            return base[id.ToString()];
         }
      }
   }
}
