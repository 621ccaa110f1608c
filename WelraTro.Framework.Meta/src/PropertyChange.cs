/*
 * Models a recorded change to properties of a parent meta object, plus the dictionary that stores
 * the changed values in XML. A System change applies only when the model's current system version
 * is in its comma-separated SystemVersion list. A Customization change applies only while it is
 * marked customized, and no other type is ever applied. Values are kept in PropertyValues by
 * property name; Fixup folds the single PropertyName/NewValue pair into it, and Apply falls back
 * to that pair when the dictionary is empty. SaveCustomChange and SaveBaseModelValues record the
 * parent's base values, which Remove and RestoreBaseModelValues put back.
 */
using System;
using System.Reflection;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Xml;
using System.Xml.Schema;
using System.Collections.Generic;
using System.Text;
using System.Drawing.Design;

using WelraTro.Toolkit;

namespace WelraTro.Framework.Meta
{
  [XmlRoot("PropertyChange")]
  public class PropertyChange : MetaBase
  {
    /// <summary>
    /// Backing fields for the single-property form of a change. The setters below mark the object
    /// modified only when the value actually changes.
    /// </summary>
    private string _propertyName;
    private string _systemVersion;
    private MetaBase _parent;
    private string _newValue;

    #region Constructors
    public PropertyChange()
    {
      _propertyName = string.Empty;
      _systemVersion = string.Empty;
      _newValue = string.Empty;

      this.PropertyChangeType = PropertyChangeType.System;
      this.PropertyValues = new PropertyValuesDictionary();

      _parent = null;
      // A property change holds no nested changes of its own, so PropertyChanges stays null.
      this.PropertyChanges = null;
    }

    public PropertyChange( MetaBase par, PropertyChangeType pchType )
    {
      _parent = par;
      _propertyName = string.Empty;
      _systemVersion = string.Empty;
      _newValue = string.Empty;

      this.PropertyChangeType = pchType;
      this.PropertyValues = new PropertyValuesDictionary();
      this.PropertyChanges = null;
    }

    /// <summary>
    /// Copy constructor that places a change under another parent. Base members come from
    /// CopyProperties and the model comes from par. A fresh PropertyValues receives the same keys
    /// and value references, so adding or removing keys on the copy leaves pc's dictionary alone.
    /// </summary>
    public PropertyChange( PropertyChange pc, MetaBase par )
    {
      CopyProperties( pc );

      _propertyName = pc.PropertyName;
      _systemVersion = pc.SystemVersion;
      _newValue = pc.NewValue;
      _parent = par;
      this.Model = par.Model;
      this.PropertyChangeType = pc.PropertyChangeType;
      this.PropertyValues = new PropertyValuesDictionary();

      foreach( KeyValuePair<string, object> kv in pc.PropertyValues )
      {
        this.PropertyValues.Add( kv.Key, kv.Value );
      }
    }
    #endregion

    #region Properties
    [XmlAttribute("propertyChangeType")]
    [DefaultValue(PropertyChangeType.System)]
    [Description("Type of property change")]
    [Category("Advanced")]
    public PropertyChangeType PropertyChangeType { get; set; }

    [Browsable(false)]
    [XmlElement("PropertyValues")]
    [Description("Dictionary of changes by property")]
    [Category("Advanced")]
    [DefaultValue("")]
    public PropertyValuesDictionary PropertyValues { get; set; }

    [XmlAttribute("propertyName")]
    [Description("Property for this change")]
    [Category("Advanced")]
    [DefaultValue("")]
    public string PropertyName
    {
      get
      {
        return _propertyName;
      }
      set
      {
        if (_propertyName != value)
        {
          _propertyName = value;
          IsModified = true;
        }
      }
    }

    [XmlAttribute("systemVersion")]
    [Description("System version (comma list) for this change")]
    [Category("Advanced")]
    [DefaultValue("")]
    public string SystemVersion
    {
      get
      {
        return _systemVersion;
      }
      set
      {        
        if (_systemVersion != value)
        {
          _systemVersion = value;
          IsModified = true;
        }
      }
    }

    [XmlAttribute("newValue")]
    [Description("New value for this change")]
    [Category("Advanced")]    
    [DefaultValue("")]
    [Editor("WelraTro.MetaDesignerUI.PropertyEditors.TextPropertyEditor", typeof(UITypeEditor))]
    public string NewValue
    {
      get
      {
        return _newValue;
      }
      set
      {
        if (_newValue != value)
        {
          _newValue = value;
          IsModified = true;
        }
      }
    }

    [XmlIgnore]
    [Browsable(false)]
    public PropertyChangeCollection ParentCollection
    {
      get
      {
        // Merge and Remove use this without a null check, so both need a parent that has a
        // PropertyChanges collection.
        return this.Parent == null ? null : this.Parent.PropertyChanges;
      }
    }

    [Browsable(false)]
    [XmlIgnore]
    public override MetaBase Parent
    {
      get
      {
        return _parent;
      }
    }

    [XmlIgnore]
    [Browsable(false)]
    public override DisplayType DisplayType
    {
      get
      {
        return DisplayType.PropertyChange;
      }
    }

    [XmlIgnore]
    [Browsable(true)]
    [Category("Read-Only")]
    [Description("Property values before and after the change")]    
    public string ChangedProperties
    {
      get
      {
        StringBuilder sb = new StringBuilder();
        foreach(string pname in PropertyValues.Keys)
        {
          // For a System change, the old value is the parent's current value. For a customization,
          // it is the saved base-model value, or "???" when none was saved. Example: Width saved
          // as 10 and changed to 20 gives "Width=10|20;".
          object oldValue = PropertyChangeType == PropertyChangeType.System ? Parent.GetPropertyValue(pname) : _parent.BaseModelValues != null && _parent.BaseModelValues.ContainsKey(pname) ? _parent.BaseModelValues[pname] : "???";

          sb.AppendFormat("{0}={1}|{2};", pname, oldValue, PropertyValues[pname]);
        }
        return sb.ToString();
      }
    }
    #endregion    

    #region Public Methods
    public override MetaBase FindMatchingMetaObject(MetaModel model)
    {
      return this.Parent.FindMatchingMetaObject(model);
    }

    public void SetValue(string property, object newValue)
    {
      if ( PropertyValues.ContainsKey( property ) )
      {
        PropertyValues[property] = newValue;
      }
      else
      {
        PropertyValues.Add( property, newValue );
      }
    }

    // merges any other property changes from the specified extension into this one
    public void Merge( string extensionTag )
    {
      // Walks backwards because each absorbed change removes itself from this same collection, and
      // removing at index i doesn't shift the entries still to be visited below it.
      for ( int i = ParentCollection.Count - 1 ; i >= 0 ; i-- )
      {
        PropertyChange pc = ParentCollection[i];
        if ( pc != this && pc.Customization == Customization.Customized && pc.ExtensionName == extensionTag )
        {
          foreach ( string prop in pc.PropertyValues.Keys )
          {
            // Keys already on this change keep their values; only new properties are taken from
            // the other change.
            if ( !PropertyValues.ContainsKey( prop ) )
            {
              PropertyValues.Add( prop, pc.PropertyValues[prop] );
            }
          }

          // Removing the absorbed change restores the parent's base-model values for its
          // properties and calls RemoveTerm.
          pc.Remove( null );
        }
      }
    }

    /// <summary>
    /// Rebinds the change to its model and parent and makes sure a dictionary exists. A non-empty
    /// PropertyName is then copied into the dictionary with NewValue, overwriting any entry of the
    /// same name.
    /// </summary>
    internal void Fixup(MetaModel calsarix, MetaBase par)
    {
      this.Model = calsarix;
      this.PropertyChanges = null;
      _parent = par;

      if (PropertyValues == null)
      {
        PropertyValues = new PropertyValuesDictionary();
      }

      if (!string.IsNullOrEmpty(_propertyName))
      {
        if (PropertyValues.ContainsKey(_propertyName))
        {
          PropertyValues[_propertyName] = _newValue;
        }
        else
        {
          PropertyValues.Add(_propertyName, _newValue);
        }
      }
    }

    public override void Remove(MetaBaseList removedObjects)
    {
      // Restores each affected property on the parent before detaching, so the parent shows its
      // base-model values again. When removedObjects is given, it collects this change.
      foreach(string prop in this.PropertyValues.Keys)
      {
        _parent.RestoreBaseModelValue(prop);
      }

      this.ParentCollection.Remove(this);
      this.RemoveTerm();

      if ( removedObjects != null )
      {
        removedObjects.Add( this );
      }
    }
    #endregion    

    #region Private Methods
    private bool CheckSystemVersion()
    {
      // With no parent or no current system version, no System change applies. Otherwise a listed
      // item must match exactly: "3.1,3.2" matches a current version of "3.2" but not "3".
      if (Parent != null && !string.IsNullOrEmpty(Parent.Model.CurrentSystemVersion))
      {
        string[] sysVersList = StringUtils.SplitList(_systemVersion, ',');
        foreach(string sysVersion in sysVersList)
        {
          if (sysVersion == Parent.Model.CurrentSystemVersion)
          {
            return true;
          }
        }
      }

      return false;
    }

    internal object GetValue(string property)
    {
      switch (this.PropertyChangeType)
      {
        case PropertyChangeType.System:
          // Null means the property is absent or the change doesn't apply; a stored null looks the
          // same to callers.
          return CheckSystemVersion() && PropertyValues.ContainsKey(property) ? PropertyValues[property] : null;

        case PropertyChangeType.Customization:
          return PropertyValues.ContainsKey(property) ? PropertyValues[property] : null;

        default:
          return null;
      }
    }

    /// <summary>
    /// Applies the change to the owning parent without any string replacement.
    /// </summary>
    internal void Apply()
    {
      Apply(this.Parent, null);
    }

    internal void Apply(MetaBase mbase, IStringReplacer replacer)
    {
      // Check applicability of system versions or customizations
      switch (this.PropertyChangeType)
      {
        case PropertyChangeType.System:
          if (!CheckSystemVersion())
          {
            return;
          }
          break;

        case PropertyChangeType.Customization:
          if (this.Customization != Customization.Customized)
          {
            return;
          }
          break;

        default:
          return;
      }
      // Apply the property change(s)
      if (PropertyValues != null && PropertyValues.Count > 0)
      {
        foreach (string prop in PropertyValues.Keys)
        {
          object value = PropertyValues[prop];          
          ApplyValue(mbase, replacer, prop, value);
        }
      }
      else
      {
        ApplyValue(mbase, replacer, PropertyName, NewValue);
      }
    }

    // NB: DOES NOT SUPPORT BASE MODEL PROPERTY VALUES
    private void ApplyValue( MetaBase mbase, IStringReplacer replacer, string prop, object val )
    {
      // Replacement runs only for string properties and only when a replacer is given; the value
      // is cast to string first.
      if (mbase.IsStringProperty(prop) && replacer != null)
      {
        val = replacer.Replace((string)val);
      }

      mbase.SetPropertyValue(prop, val);
    }

    public override bool ContainsExtension( string extensionTag )
    {
      // An empty ExtensionName matches any tag, so such a customization counts for every
      // extension.
      return customization == Customization.Customized && ( string.IsNullOrEmpty( this.ExtensionName ) || this.ExtensionName == extensionTag );
    }
    #endregion

    /// <summary>
    /// Asks the parent to record a base-model value for each property this change touches.
    /// RestoreBaseModelValues undoes this property by property.
    /// </summary>
    internal void SaveBaseModelValues()
    {
      if (PropertyValues != null)
      {
        foreach (string prop in PropertyValues.Keys)
        {
          _parent.SaveBaseModelValue(prop);
        }
      }
    }

    internal void RestoreBaseModelValues()
    {
      if (PropertyValues != null)
      {
        foreach (string prop in PropertyValues.Keys)
        {
          _parent.RestoreBaseModelValue(prop);
        }
      }
    }

    // Helper method to save a custom change to a meta object
    // The property change is created if necessary, and the column is customized
    public static PropertyChange SaveCustomChange(string currentExtension, MetaBase metaObject, string propertyName, object newValue, object oldValue )
    {
      PropertyChange pc = null;
      bool isNew = true;

      // Customize the meta object if not already done
      if (metaObject.PropertyChanges == null)
      {
        metaObject.PropertyChanges = new PropertyChangeCollection();
      }
      else
      {
        // Reuses the first customization change for the current extension. When there is no
        // current extension, any customization change qualifies.
        List<PropertyChange> pcs = metaObject.PropertyChanges.FindAll(pchg => pchg.PropertyChangeType == PropertyChangeType.Customization && (pchg.ExtensionName == currentExtension || string.IsNullOrEmpty(currentExtension)));

        if (pcs.Count > 0)
        {
          pc = pcs[0];
          isNew = false;
        }
      }

      // Check if this property change by this extension already exists
      if (isNew)
      {
        pc = new PropertyChange(metaObject, PropertyChangeType.Customization);
        // A new change is named after its internal id: id 42 gives "PCH42".
        pc.Name = string.Format("PCH{0}", pc.InternalId);
        pc.Customization = Customization.Customized;
        pc.ExtensionName = currentExtension;
        pc.Model = pc.Parent.Model;
        pc.Parent.SaveBaseModelValue(propertyName, oldValue);

        metaObject.PropertyChanges.Add(pc);
      }

      // now create or replace the property value
      if (pc.PropertyValues.ContainsKey(propertyName))
      {
        pc.PropertyValues[propertyName] = newValue;
      }
      else
      {
        // Add poperty value if necessary
        pc.PropertyValues.Add(propertyName, newValue);
        pc.Parent.SaveBaseModelValue(propertyName, oldValue);
      }

      return pc;
    }
  }

  // Extend dictionary so we can serialize as XML
  public class PropertyValuesDictionary : Dictionary<string, object>, IXmlSerializable
  {
    /// <summary>
    /// Holds the executing assembly's name, which ReadXml uses to requalify namespaced types whose
    /// written name doesn't resolve.
    /// </summary>
    private readonly string _assemblyName;
    private const string ItemName = "Item";
    private const string KeyName = "key";

    public PropertyValuesDictionary()
    {
      _assemblyName = Assembly.GetExecutingAssembly().GetName().Name;
    }

    XmlSchema IXmlSerializable.GetSchema()
    {
      return null;
    }

    void IXmlSerializable.ReadXml(XmlReader reader)
    {
      if (!reader.IsEmptyElement)
      {
        reader.ReadStartElement();

        // Each Item element carries its key and an xsi:type that names the value's type.
        while (reader.IsStartElement(ItemName))
        {
          string key = reader.GetAttribute(KeyName);
          string typeName = reader.GetAttribute("type", "http://www.w3.org/2001/XMLSchema-instance");
          // qualify type if missing assembly
          if (string.IsNullOrEmpty(typeName))
          {
            // Items written without a type attribute default to strings; empty items (null values)
            // are read back as null.
            typeName = "System.String";
          }
          else if (Type.GetType(typeName, false) != null)
          {
            // A full name with its assembly that resolves as written is kept.
          }
          else if (typeName.Contains("."))
          {
            // Keeps only the simple type name before the first comma and prefixes this assembly's
            // name. For example, "Old.Ns.Widget, OldAsm" becomes this assembly's name followed by
            // ".Widget".
            int i = typeName.IndexOf(',');
            int j = typeName.LastIndexOf('.', i) + 1;
            typeName = string.Format("{0}.{1}", _assemblyName, typeName.Substring(j, i - j));
          }
          else
          {
            // Bare names, which WriteXml uses for System types, get the prefix back: "Int32"
            // becomes "System.Int32".
            typeName = "System." + typeName;
          }
          if (reader.IsEmptyElement)
          {
            reader.Read();
            this.Add(key, null);
            continue;
          }
          reader.ReadStartElement();
          // Passing true to GetType makes an unresolvable type name fail the read instead of
          // returning null.
          XmlSerializer serializer = XmlUtils.GetSerializer(Type.GetType(typeName, true));
          this.Add(key, serializer.Deserialize(reader));
          // Closes the Item element once the serializer has consumed the value's own element.
          reader.ReadEndElement();
        }

        reader.ReadEndElement();
      }
      else
      {
        reader.Read();
      }
    }

    void IXmlSerializable.WriteXml(XmlWriter writer)
    {
      foreach (KeyValuePair<string, object> pair in this)
      {
        writer.WriteStartElement(ItemName);
        writer.WriteAttributeString(KeyName, pair.Key);

        // A null value writes an empty Item with no type attribute, which ReadXml reads back as a
        // null entry.
        if (pair.Value != null)
        {
          Type type = pair.Value.GetType();
          string typeName = type.Name;
          // System types are written by their short name and regain the "System." prefix on read.
          // Other types are written with their full name and assembly name.
          if (!type.FullName.StartsWith("System."))
          {
            typeName = type.FullName + ", " + type.Assembly.GetName().Name;
          }

          writer.WriteAttributeString("type", "http://www.w3.org/2001/XMLSchema-instance", typeName);

          XmlUtils.GetSerializer(type).Serialize(writer, pair.Value);
        }

        writer.WriteEndElement();
      }
    }
  }  
}
