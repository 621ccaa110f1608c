using System;
using System.IO;
using System.Reflection;
using System.Linq;

namespace WelraTro.Toolkit {
  public static class MiscUtils {
    public static string AppPath {
      // Uses the assembly that calls this property, not the entry assembly. The trailing separator
      // lets callers append a file name directly.
      get { return Path.GetDirectoryName(Assembly.GetCallingAssembly().Location) + Path.DirectorySeparatorChar; }
    }

    public static string AppDataPath {
      // Option Create only ensures the base folder exists. The company subfolder is not created
      // here.
      get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create), AssemblyUtils.AssemblyCompany); }
    }

    public static string MyDocumentsPath {
      get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create), AssemblyUtils.AssemblyCompany); }
    }

    /// <summary>
    /// Returns null when the directory is missing or empty. The strict comparison keeps the first
    /// file on equal write times.
    /// </summary>
    public static string GetNewestFile(string path, string searchPattern) {
      string result = null;
      if (Directory.Exists(path)) {
        var time = DateTime.MinValue;
        var files = Directory.GetFiles(path, searchPattern);
        for (var i = 0; i < files.Length; i++) {
          var writeTime = File.GetLastWriteTime(files[i]);
          if (writeTime > time) {
            result = files[i];
            time = writeTime;
          }
        }
      }
      return result;
    }

    public static string GetSafeFileName(string filePath) {
      var dir = Path.GetDirectoryName(filePath);
      var fileName = Path.GetFileNameWithoutExtension(filePath);
      var ext = Path.GetExtension(filePath);
      var i = 1;
      // Appends " (1)", " (2)", … until free, e.g. C:\a\b.txt becomes C:\a\b (1).txt. A path that
      // does not exist is returned unchanged.
      while (File.Exists(filePath))
        filePath = String.Format(@"{0}\{1} ({2}){3}", dir, fileName, i++, ext);
      return filePath;
    }

    public static int SafeRange(int value, int minimum, int maximum) {
      // When minimum exceeds maximum, minimum wins, e.g. (5, 10, 3) gives 10.
      return Math.Max(Math.Min(value, maximum), minimum);
    }

    public static double SafeRange(double value, double minimum, double maximum) {
      return Math.Max(Math.Min(value, maximum), minimum);
    }

    /// <summary>
    /// Utility to create custom versions based on current date.
    /// </summary>
    /// <param name="epoch">Some meaningful epoch year (the current year must be at most 6 years after it)</param>
    /// <param name="majorMinor">Major and minor version, e.g. "1.0"</param>
    public static Version CreateVersion(int epoch, string majorMinor) {
      if (String.IsNullOrEmpty(majorMinor)) majorMinor = "1.0";
      return CreateVersion(epoch, new Version(majorMinor));
    }

    /// <summary>
    /// Utility to create custom versions based on current date.
    /// </summary>
    /// <param name="epoch">Some meaningful epoch year (the current year must be at most 6 years after it)</param>
    /// <param name="major">Major version</param>
    /// <param name="minor">Minor version</param>
    public static Version CreateVersion(int epoch, int major, int minor) {
      return CreateVersion(epoch, new Version(major, minor));
    }

    public static Version CreateVersion(int epoch, Version majorMinor) {
      var dt = DateTime.Now;
      // AddYears(-epoch) leaves the number of years since epoch, e.g. 3 for an epoch three years
      // back. An epoch in the current year or later makes AddYears throw.
      var year = dt.AddYears(-epoch).Year;
      // Six years or fewer keeps the build part at most 61231, within the 16-bit limit of file
      // version parts.
      if (year > 6) throw new ArgumentException("Epoch out of range.");
      // Build is the year digit plus MMdd (year 3, March 14 gives 30314). Revision is HHmm, so
      // 0930 becomes 930.
      return new Version(string.Format("{0}.{1}{2}.{3}", majorMinor.ToString(2), year, dt.ToString("MMdd"), dt.ToString("HHmm")));
    }
  }
}
