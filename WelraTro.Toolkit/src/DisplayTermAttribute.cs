using System;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;

namespace WelraTro.Toolkit {
  /// <summary>
  /// Metadata attribute to decorate objects for display localization
  /// </summary>
  [AttributeUsage(AttributeTargets.Enum | AttributeTargets.Field)]
  public class DisplayTermAttribute : Attribute, INamedObject {
    /// <summary>
    /// Localizer.LocalizeEnum shows this name instead of the field name.
    /// </summary>
    private readonly string _name;
    /// <summary>
    /// Creates a new instance of <see cref="DisplayTermAttribute"/>.
    /// </summary>
    public DisplayTermAttribute(string name) {
      _name = name;
    }
    /// <summary>
    /// Name of the item to use for display rendering.
    /// </summary>
    public string Name {
      get { return _name; }
    }
  }
  /// <summary>
  /// Fields marked with this are left out of Localizer.LocalizeEnum results.
  /// </summary>
  [AttributeUsage(AttributeTargets.Enum | AttributeTargets.Field)]
  public class DisplayTermIgnoreAttribute : Attribute {
  }
}
