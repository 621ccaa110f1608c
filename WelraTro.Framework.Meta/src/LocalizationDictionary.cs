/*
 * Defines the XML-serializable term dictionary for one culture, along with a sortable collection
 * of such dictionaries, a case-insensitive string map with clone, equality and union helpers, and
 * a row object that describes a term for list display. The culture is stored in XML by its name
 * and rebuilt into a CultureInfo when the attribute is read. The union helper layers one string
 * map over another, and an empty value in the top map deletes that key.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Collections;
using System.Resources;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;

using WelraTro.Toolkit.Data;
using WelraTro.Toolkit;

namespace WelraTro.Framework.Meta
{
    [DebuggerDisplay("{Name,nq} ({CultureName,nq}) - {Terms.Count} terms.")]
    [XmlRoot("TermsDictionary")]
  public class LocalizationDictionary
  {
    #region Properties
    [XmlAttribute("name")]
    public string Name {get; set;}

    /// <summary>
    /// The culture goes to and from XML by name. The getter reads Culture.Name, so Culture must be
    /// non-null; every constructor sets it. The setter builds a new CultureInfo, so a name that
    /// CultureInfo rejects makes deserialization throw.
    /// </summary>
    [XmlAttribute("culture")]
    public string CultureName 
    {
      get
      {
        return this.Culture.Name;
      }
      set
      {
        this.Culture = new CultureInfo( value );
      } 
    }

    [XmlIgnore]
    public CultureInfo Culture { get; set; }

    [XmlElement("Terms")]
    public TermsCollection Terms { get; set; } = new TermsCollection();
    #endregion
    
    #region Constructors
    /// <summary>
    /// XmlSerializer needs a parameterless constructor. This one names the dictionary after the
    /// current UI culture's display name and uses that culture.
    /// </summary>
    public LocalizationDictionary() : this(CultureInfo.CurrentUICulture.DisplayName, CultureInfo.CurrentUICulture)
    {
    }

    public LocalizationDictionary(string name) : this(name, CultureInfo.CurrentUICulture)
    {
    }

    public LocalizationDictionary(string name, CultureInfo culture)
    {
      this.Name = name;
      this.Culture = culture;
    }
    #endregion
  }

  #region Collection & List
  [XmlRoot("TermDictionaries")]
  public class TermDictionaryCollection : MetaCollection<TermDictionary>
  {
    #region Public Methods
    public void Sort()
    {
      // Sorts in place through the Sort overload that takes a comparison, leaving the ordering
      // itself to TermDictionary.CompareTo.
      this.Sort(( termDictionary1, termDictionary2 ) =>
      {
        return termDictionary1.CompareTo( termDictionary2 );
      });
    }
    #endregion
  }

  public class TermDictionaryList : MetaList<TermDictionary>
  {
  }
  #endregion

  #region Helper classes
  // A dictionary that we know how to de-dup, and clone
  public class TermStringDictionary : StringDictionary
  {
    /// <summary>
    /// Keys use ordinal ignore-case comparison, so "Name" and "NAME" are the same entry.
    /// </summary>
    public TermStringDictionary() : base("I", "k", StringComparer.OrdinalIgnoreCase)
    {
    }

    public TermStringDictionary(IDictionary<string, string> dict)
     : base(dict, "I", "k", StringComparer.OrdinalIgnoreCase)
    {
    }

    /// <summary>
    /// Builds a new dictionary seeded from this one's entries, using the same case-insensitive
    /// comparer.
    /// </summary>
    public TermStringDictionary Clone()
    {
      return new TermStringDictionary(this);
    }

    /// <summary>
    /// The maps are equal when their counts match and each key of this map has the same value in
    /// tsd. A key that tsd lacks leaves value null, so it matches only a null value here. Values
    /// are compared case-sensitively even though keys ignore case.
    /// </summary>
    public bool Equals(TermStringDictionary tsd)
    {
      if (this.Count != tsd.Count)
      {
        return false;
      }

      string value;
      foreach(var pair in this)
      {
        tsd.TryGetValue(pair.Key, out value);
        if (pair.Value != value)
        {
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Adds only when the key is absent and reports whether it did, leaving any existing value
    /// untouched.
    /// </summary>
    public bool TryToAdd(string key, string value)
    {
      bool added = !this.ContainsKey(key);
      if (added)
      {
        this.Add(key, value);
      }

      return added;
    }

    // create a dictionary that gets all its entries from the first dictionary, but any missing
    // entries from dict2
    // Entries from dict2 (or dict1) with null/empty values cause the associated key to be
    // removed from the union dictionary
    public static TermStringDictionary Union(TermStringDictionary dict1, TermStringDictionary dict2)
    {
      // Starts from a copy of dict2, then lets each dict1 entry win. Example: dict1 {a:"x", b:""}
      // and dict2 {b:"y", c:""} give {a:"x", c:""}. Key b is dropped because of dict1's empty
      // value, while dict2's own entry c is kept as copied.
      TermStringDictionary ret = dict2.Clone();

      foreach (KeyValuePair<string, string> pair in dict1)
      {
        if (ret.ContainsKey(pair.Key))
        {
          if (string.IsNullOrEmpty(pair.Value))
          {
            // if null or empty values, remove the key
            ret.Remove(pair.Key);
          }
          else
          {
            ret[pair.Key] = pair.Value;
          }
        }
        else
        {
          // Not in the second dictionary. If null or empty values exist, don't add the key/value pair
          if (!string.IsNullOrEmpty(pair.Value))
          {
            ret.Add(pair.Key, pair.Value);
          }
        }
      }

      return ret;
    }

    public override string ToString()
    {
      return string.Format("{0} entries", Count);
    }
  }

  /// <summary>
  /// Display-ready snapshot of one term-bearing item. Both constructors start Marked as false, and
  /// Marked, DefaultDisplayName and LongName are the only members that can change later.
  /// </summary>
  public class TermInfo
  {
    // Used in the Brands and Versions tab lists
    public TermInfo(MetaBase mb)
    {
      this.Name = mb.Name;
      this.LongName = mb.LongName;
      this.IsCustomized = mb.Customization == Customization.Customized;   
      // The customized value is cast directly, so it must be a string or null.
      this.DefaultDisplayName = (string)mb.GetCustomizedPropertyValue("DefaultDisplayName");
      this.DisplayType = mb.DisplayType;
      this.TermRef = mb.TermRef;
      this.Marked = false;
    }

    // Used in the Unused, Build, and Seed tab lists
    public TermInfo(string name, string longName, string defaultDisplayName,DisplayType displayType, string termRef, bool customized)
    {      
      this.Name = name;
      this.LongName = longName;
      this.DefaultDisplayName = defaultDisplayName;
      this.DisplayType = displayType;
      this.TermRef = termRef;
      this.IsCustomized = customized;
      this.Marked = false;      
    }

    public string Name { get; }

    public string DefaultDisplayName { get; set; }

    public DisplayType DisplayType { get; }

    public string TermRef { get; }

    public bool IsCustomized { get; }

    public bool Marked { get; set; }    

    public string LongName { get; set; }

    public string DisplayTypeName
    {
      get
      {
        switch(DisplayType)
        {
          case DisplayType.Dimension: return "Dimension";
          case DisplayType.DimensionAttribute: return "Dimension attribute";
          case DisplayType.Factset: return "Factset";
          // Measure has no label of its own and shares the "Factset attribute" label. Any value
          // not listed shows "???".
          case DisplayType.Measure:
          case DisplayType.FactsetAttribute: return "Factset attribute";
          case DisplayType.MiniTable: return "MiniTable";
          case DisplayType.Link: return "Link";
          case DisplayType.MetaModel: return "Model";
          case DisplayType.FunctionDefinition: return "Function definition";
          case DisplayType.TermDictionary: return "Term dictionary";
          case DisplayType.Module: return "Module";
          case DisplayType.TermDictionaryExtension: return "Term dictionary extension";
          case DisplayType.PropertyChange: return "Property change";
          case DisplayType.MetaParameter: return "Parameter";
          case DisplayType.MetaParameterPrompt: return "Parameter Prompt";
          default: return "???";
        }
      }
    }
  }
  #endregion
}
