/*
 * Holds an ad hoc list of dimension attributes, for example the attributes of a link. It can be
 * built from a comma-separated name string and turned back into one, sorted by default, or into
 * sorted long names.
 */
using WelraTro.Framework.Meta;
using System;
using System.Collections;
using System.Collections.Generic;

namespace WelraTro.Framework.Meta
{
  #region class DimensionAttributeList

  //******************************************************************************
  public class DimensionAttributeList : MetaList<DimensionAttribute>
  {
    public DimensionAttributeList() {
    }
    //------------------------------------------------------------------------------
    public DimensionAttributeList(IEnumerable<DimensionAttribute> attrs) {
      AddRange(attrs);
    }

    //------------------------------------------------------------------------------
    public DimensionAttributeList(MetaDimension dim, string names) {
      // Each piece of the comma-separated string is looked up as given, without trimming, so "Id,
      // Name" asks for " Name". Names with no match are skipped silently.
      foreach (string attrName in names.Split(new[] { ',' })) {
        DimensionAttribute attr = dim.DimensionAttributes.TryToGet(attrName);
        if (attr != null) {
          Add(attr);
        }
      }
    }
    //------------------------------------------------------------------------------
    public string[] GetLongNames()
    {
      var temp = new List<string>(Count);
      foreach (DimensionAttribute attr in this) {
        temp.Add(attr.LongName);
      }
      // Long names are sorted alphabetically, not with DimensionAttribute.CompareTo.
      temp.Sort();
      return temp.ToArray();
    }
    //------------------------------------------------------------------------------
    public override string ToString()
    {
      // Sorted by default, so two lists with the same members give the same string.
      return ToString(true);
    }
    //------------------------------------------------------------------------------
    public string ToString(bool sort)
    {
      return String.Join(",", GetNames(sort));
    }
    //------------------------------------------------------------------------------
    public void Sort()
    {
      Sort((attr1, attr2) => attr1.CompareTo(attr2));
    }
  }
  #endregion
}
