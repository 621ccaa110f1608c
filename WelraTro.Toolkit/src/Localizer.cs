/*
 * Turns enum members into NameValueItem entries for display. Each member's field is looked up by
 * name, and members marked DisplayTermIgnore are left out. The shown name comes from
 * DisplayTermAttribute when present, and otherwise from the member name. The public overloads
 * differ only in where the names and values come from.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Linq;

namespace WelraTro.Toolkit {
  /// <summary>
  /// Localization utilities.
  /// </summary>
  public class Localizer {
    public static NameValueItem[] LocalizeEnum(Enum[] values) {
      // An empty array returns no items. Otherwise the enum type is taken from the first element,
      // so every value is looked up as a member of that type.
      if (values.Length == 0) return new NameValueItem[0];
      var t = values[0].GetType();
      var names = new string[values.Length];
      for (var i = 0; i < values.Length; i++) names[i] = values[i].ToString();
      return LocalizeEnum(t, names, values);
    }

    public static NameValueItem[] LocalizeEnum<T>() {
      return LocalizeEnum(typeof(T));
    }

    public static NameValueItem[] LocalizeEnum(Type enumType) {
      if (!enumType.IsEnum) throw new ArgumentException("Type " + enumType.Name + " is not an enum.");
      var names = Enum.GetNames(enumType);
      var values = Enum.GetValues(enumType);
      return LocalizeEnum(enumType, names, values);
    }

    /// <summary>
    /// Names and values are paired by index, so both must list the members in the same order.
    /// </summary>
    private static NameValueItem[] LocalizeEnum(Type enumType, string[] names, Array values) {
      var items = new List<NameValueItem>(names.Length);
      for (var i = 0; i < names.Length; i++) {
        var fi = enumType.GetField(names[i]);
        if (ArrayUtils.IsNullOrEmpty(fi.GetCustomAttributes(typeof(DisplayTermIgnoreAttribute), false))) {
          var attr = (DisplayTermAttribute[])fi.GetCustomAttributes(typeof(DisplayTermAttribute), false);
          NameValueItem item = new DisplayNameValueItem() { 
            Name = attr.Length != 0 ? attr[0].Name : names[i], 
            Value = values.GetValue(i), 
          };
          items.Add(item);
        }
      }
      return items.ToArray();
    }
  }
}
