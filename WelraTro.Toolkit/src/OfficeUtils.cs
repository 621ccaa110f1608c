/*
 * Detects the installed Office version and the Excel server path from the registry.
 * GetOfficeVersion probes the Excel.Application.<n> ProgIDs under HKEY_CLASSES_ROOT from 16 down
 * to 12 and stops at the first one present. If none exists, the version stays "<unknown>", the
 * Excel version stays null and the bitness stays x86.
 */
using System;
using Microsoft.Win32;

namespace WelraTro.Toolkit {
  public static class OfficeUtils {
    public enum OfficeBitness { x86 = 0, x64 = 1 }

    public struct OfficeInfo {
      public string OfficeVersion;
      public OfficeBitness OfficeBitness;
      public string ExcelVersion;
      public string ExcelPath;
    }

    public static OfficeInfo GetOfficeVersion() {
      var info = new OfficeInfo() { OfficeVersion = "<unknown>" };
      if (CheckExcel("16")) {
        info.OfficeVersion = "2016";
        info.ExcelVersion = "16.0";
        info.OfficeBitness = GetBitness("16");
      } else if (CheckExcel("15")) {
        info.OfficeVersion = "2013";
        info.ExcelVersion = "15.0";
        info.OfficeBitness = GetBitness("15");
      } else if (CheckExcel("14")) {
        info.OfficeVersion = "2010";
        info.ExcelVersion = "14.0";
        info.OfficeBitness = GetBitness("14");
      } else if (CheckExcel("12")) {
        info.OfficeVersion = "2007";
        info.ExcelVersion = "12.0";
        // Version 12 is reported as x86 without reading the registry.
        info.OfficeBitness = OfficeBitness.x86;
      }
      info.ExcelPath = GetExcelPath();
      return info;
    }

    private static string GetExcelPath() {
      // The CLSID of Excel.Application is read from its default value, and then the LocalServer32
      // value under that CLSID's key is returned. The result is null if either key is missing.
      using (var key1 = Registry.ClassesRoot.OpenSubKey(@"Excel.Application\CLSID")) {
        if (key1 != null) {
          var val1 = (string)key1.GetValue(null);
          using (var key2 = Registry.ClassesRoot.OpenSubKey(@"CLSID\" + val1)) {
            if (key2 != null) {
              return (string)key2.GetValue(@"LocalServer32", null);
            }
          }
        }
        return null;
      }
    }

    private static bool CheckExcel(string version) {
      using (var key = Registry.ClassesRoot.OpenSubKey(@"Excel.Application." + version)) {
        return key != null;
      }
    }

    private static OfficeBitness GetBitness(string version) {
      using (var key = Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node\Microsoft\Office\" + version + @".0\Outlook")) {
        // The Bitness value defaults to "x86" and is parsed by Enum.Parse, which throws for text
        // matching no member.
        if (key != null) return (OfficeBitness)Enum.Parse(typeof(OfficeBitness), (string)key.GetValue("Bitness", "x86"));
      }
      return OfficeBitness.x86;
    }
  }
}
