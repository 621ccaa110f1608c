/*
 * Keeps a dimension's attributes, keyed by name through the inherited NameDictionary, and adds a
 * second key for each attribute whose GenericName is non-empty and differs from its Name. Every
 * add and remove path below keeps that alias in step with the base collection, and
 * DimensionAttribute.GenericName calls ChangeGenericName when an alias changes. Sort and
 * PrimaryKey work on the stored order and the attribute types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace WelraTro.Framework.Meta
{
  #region class DimensionAttributeCollection

  //******************************************************************************
  [XmlRoot("DimensionAttributes")]
  public class DimensionAttributeCollection : MetaCollection<DimensionAttribute>
  {

    //------------------------------------------------------------------------------
    #region public methods
    //------------------------------------------------------------------------------
    public void Add(DimensionAttribute attr)
    {
      // The alias is added before the base add. For example, Name "CustNo" with GenericName
      // "CustomerId" puts both keys in NameDictionary.
      if (!String.IsNullOrEmpty(attr.GenericName) && attr.GenericName != attr.Name) {
        NameDictionary.Add(attr.GenericName, attr);
      }
      base.Add(attr);
    }
    //------------------------------------------------------------------------------
    public void TryToAdd(DimensionAttribute attr)
    {
      // Nothing is added if the name, or a distinct generic name, is already a key.
      if (NameDictionary.ContainsKey(attr.Name) || (!String.IsNullOrEmpty(attr.GenericName) && attr.GenericName != attr.Name && NameDictionary.ContainsKey(attr.GenericName))) {
        return;
      }
      if (!String.IsNullOrEmpty(attr.GenericName) && attr.GenericName != attr.Name) {
        NameDictionary.Add(attr.GenericName, attr);
      }
      base.Add(attr);
    }
    //------------------------------------------------------------------------------
    public void AddOrOverwrite(DimensionAttribute attr, bool overwrite)
    {
      // Unlike Add, an alias that is already present is left alone. The base collection decides
      // about overwriting by name.
      if (!String.IsNullOrEmpty(attr.GenericName) && attr.GenericName != attr.Name && !NameDictionary.ContainsKey(attr.GenericName)) {
        NameDictionary.Add(attr.GenericName, attr);
      }
      base.AddOrOverwrite(attr, overwrite);
    }
    //------------------------------------------------------------------------------
    public void Remove(DimensionAttribute attr)
    {
      // Each removal path drops the alias only when it exists, then delegates to the base.
      if (!String.IsNullOrEmpty(attr.GenericName) && attr.GenericName != attr.Name && NameDictionary.ContainsKey(attr.GenericName)) {
        NameDictionary.Remove(attr.GenericName);
      }
      base.Remove(attr);
    }
    //------------------------------------------------------------------------------
    public new void RemoveAt(int i)
    {
      var attr = this[i];
      if (!String.IsNullOrEmpty(attr.GenericName) && attr.GenericName != attr.Name && NameDictionary.ContainsKey(attr.GenericName)) {
        NameDictionary.Remove(attr.GenericName);
      }
      base.RemoveAt(i);
    }
    //------------------------------------------------------------------------------
    public new void Remove(string key)
    {
      // An unknown key returns without doing anything.
      DimensionAttribute attr = TryToGet(key);
      if (attr == null) {
        return;
      }
      if (!String.IsNullOrEmpty(attr.GenericName) && attr.GenericName != attr.Name && NameDictionary.ContainsKey(attr.GenericName)) {
        NameDictionary.Remove(attr.GenericName);
      }
      base.Remove(key);
    }
    //------------------------------------------------------------------------------
    //Property returns the primary key
    public DimensionAttribute PrimaryKey
    {
      get {
        // Returns the first primary-key attribute in collection order, or null when there is none.
        return this.FirstOrDefault(attr => attr.AttributeType == DimensionAttributeType.PrimaryKey);
      }
    }
    //------------------------------------------------------------------------------
    #endregion public methods
    //------------------------------------------------------------------------------
    #region IMetaList members implementation

    //------------------------------------------------------------------------------
    public void Sort()
    {
      // Ordering follows DimensionAttribute.CompareTo: type first, then sequence number, then the
      // base comparison.
      Sort((attr1, attr2) => attr1.CompareTo(attr2));
    }
    #endregion
    //------------------------------------------------------------------------------
    internal void ChangeGenericName(DimensionAttribute attr, string newName) {
      // The old alias is removed when it differs from Name and either the new name is empty or the
      // old alias is present. An empty new name stops there. Otherwise the new alias is added or
      // repointed, so renaming alias "A" to "B" removes "A" and maps "B" to the attribute.
      if (attr.GenericName != null && attr.GenericName != attr.Name) {
        if (String.IsNullOrEmpty(newName) || NameDictionary.ContainsKey(attr.GenericName)) {
          NameDictionary.Remove(attr.GenericName);
        }
      }
      if (String.IsNullOrEmpty(newName)) {
        return;
      }
      if (NameDictionary.ContainsKey(newName)) {
        NameDictionary[newName] = attr;
      }
      else {
        NameDictionary.Add(newName, attr);
      }
    }
  }
  #endregion
}
