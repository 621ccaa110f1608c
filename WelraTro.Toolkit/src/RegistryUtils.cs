/*
 * Reads and writes single registry values under HKEY_CURRENT_USER, or under HKEY_LOCAL_MACHINE
 * when localMachine is set. GetBool builds on GetValue, which yields null when the key or the
 * value is missing.
 */
using System;
using Microsoft.Win32;

namespace WelraTro.Toolkit {
  public static class RegistryUtils {
    public static Boolean GetBool(String keyName, String valueName) {
      return GetBool(keyName, valueName, false);
    }

    public static Boolean GetBool(String keyName, String valueName, Boolean localMachine) {
      var val = GetValue(keyName, valueName, localMachine);
      if (val == null) return false;
      var ival = val as int?;
      // A boxed int counts as true when nonzero. Other values are parsed as text, so "True" gives
      // true while "1" or unparsable text gives false.
      if (ival != null) return ival.Value == 0 ? false : true;
      var text = val.ToString();
      bool b = false;
      Boolean.TryParse(text, out b);;
      return b;
    }

    /// <summary>
    /// Gets the value of a key
    /// </summary>
    /// <param name="keyName">The path to the key to read</param>
    /// <param name="valueName">The name of the value to get</param>
    public static Object GetValue(String keyName, String valueName, Boolean localMachine) {
      using (var key = (localMachine ? Registry.LocalMachine : Registry.CurrentUser).OpenSubKey(keyName)) {
        return GetValue(key, valueName);
      }
    }

    public static object GetValue(RegistryKey key, String valueName) {
      Object val = null;
      if (key != null) val = key.GetValue(valueName);
      return val;
    }

    public static void SetValue(String keyName, String valueName, String value, Boolean localMachine) {
      using (var key = (localMachine ? Registry.LocalMachine : Registry.CurrentUser).CreateSubKey(keyName)) {
        if (key != null) {
          // A null value deletes the value name, and a name that is already missing is ignored
          // instead of throwing.
          if (value != null) key.SetValue(valueName, value, RegistryValueKind.String);
          else key.DeleteValue(valueName, false);
        }
      }
    }
  }
}
