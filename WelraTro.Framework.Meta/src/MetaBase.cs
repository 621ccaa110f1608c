using WelraTro.Framework.Meta.Custom;
using WelraTro.Toolkit.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Reflection;
using System.Xml.Serialization;

namespace WelraTro.Framework.Meta
{
    /// <summary>
    /// Base for every model object. The XmlInclude list lets XmlSerializer write and read these
    /// subtypes through a MetaBase reference; a subtype missing from it fails to serialize
    /// polymorphically.
    /// </summary>
    [XmlInclude(typeof(MetaModule))]
    [XmlInclude(typeof(MetaModel))]
    [XmlInclude(typeof(MetaDimension))]
    [XmlInclude(typeof(DimensionAttribute))]
    [XmlInclude(typeof(WelraTro.Meta.MetaParameter))]
    [XmlInclude(typeof(Link))]
    [XmlInclude(typeof(FunctionDefinition))]
    [XmlInclude(typeof(TermDictionary))]
    [XmlInclude(typeof(PropertyChange))]
    [XmlInclude(typeof(TermDictionaryExtension))]
    public abstract class MetaBase : ITermReference
    {
        public abstract MetaBase FindMatchingMetaObject(MetaModel model);
        public abstract bool ContainsExtension(string extensionTag);
        public abstract MetaBase Parent { get; }
        public abstract void Remove(MetaBaseList removedObjects);


        protected string name;
        protected string defaultDisplayName;
        protected string description;
        protected int sequenceNumber;

        protected ErrorType errorType; // Stores the most severe error of the object.
        protected string[] errorParameters; // some error types may have parameters to display

        protected Customization customization;
        protected string extensionName;
        protected bool deprecated;

        /// <summary>
        /// Each instance takes the next InternalId from the shared static counter, so ids are
        /// unique per process and are never reused or reset here.
        /// </summary>
        protected MetaBase()
        {
            sequenceNumber = 0;
            defaultDisplayName = string.Empty;
            extensionName = string.Empty;
            name = string.Empty;
            description = string.Empty;
            InternalId = nextId++;
            errorType = ErrorType.None;
            errorParameters = null;
            customization = Customization.Standard;
            Model = null;

            Protected = false;
            PropertyChanges = null;
            BaseModelValues = null;
            TemplateUsed = string.Empty;
        }

        /// <summary>
        /// The copy gets a fresh InternalId and no PropertyChanges or TemplateUsed, so it is a
        /// distinct object that only shares values with the source. The error parameter array is
        /// shared by reference, not cloned.
        /// </summary>
        protected MetaBase(MetaBase mb)
        {
            InternalId = nextId++;
            errorType = mb.ErrorType;
            errorParameters = mb.ErrorParameters;
            CopyProperties(mb);

            PropertyChanges = null;

            TemplateUsed = string.Empty;
        }

        #region  Properties

        [XmlAttribute("name"), Description("The identifier of this object. It must be unique among siblings."), Category("Common")]
        public virtual string Name
        {
            get
            {
                return name;
            }
            set
            {
                // Assigning the same name returns early, so ChangeName and the modified flag only
                // run on a real change.
                if (name == value)
                {
                    return;
                }

                // ChangeName is virtual so a subclass can keep its owning collection's name index
                // in step; the stored name may end up different from the value given.
                ChangeName(value);
                IsModified = true;
            }
        }

        [XmlAttribute("displayName"), Description("The DefaultDisplayName represents the object in the reporting applications. If a term in the current dictionary is available, it is used instead of the DefaultDisplayName."),
                 Category("Common"), DefaultValue(""), MetaProperty(Customizable = true)]
        public virtual string DefaultDisplayName
        {
            get
            {
                return defaultDisplayName;
            }
            set
            {
                // Display names are stored trimmed, so " Sales " and "Sales" compare equal and the
                // second assignment does nothing. Null stays null.
                string newValue = value != null ? value.Trim() : null;

                if (defaultDisplayName == newValue)
                {
                    return;
                }

                defaultDisplayName = newValue;
                IsModified = true;
            }
        }

        [XmlAttribute("description"), Description("Description of this object"), Category("Advanced"), DefaultValue(""), MetaProperty(Customizable = true),
            Editor("WelraTro.MetaDesignerUI.PropertyEditors.TextPropertyEditor", typeof(UITypeEditor))]
        public virtual string Description
        {
            get
            {
                return description;
            }
            set
            {
                if (description == value)
                {
                    return;
                }

                description = value;
                IsModified = true;
            }
        }

        [XmlAttribute("seqNo"), Description("The sequence number of this object, in some cases used to determine display order."),
        Category("Advanced"), DefaultValue(0), MetaProperty(Customizable = true)]
        public virtual int SequenceNumber
        {
            get
            {
                return sequenceNumber;
            }
            set
            {
                if (sequenceNumber == value)
                {
                    return;
                }

                sequenceNumber = value;
                IsModified = true;
            }
        }

        [XmlAttribute("custom"), Description("All objects in a base model have this property set to Standard. Objects which are added in a customized model have the value Customized."), 
        Category("Advanced"), ReadOnly(true), DefaultValue(Customization.Standard)]
        public virtual Customization Customization
        {
            get
            {
                return customization;
            }
            set
            {
                if (customization == value)
                {
                    return;
                }

                customization = value;
                IsModified = true;

                // Changing customization switches the owning model to a customized model when the
                // model reports any extension, with null passed as the extension tag.
                if (Model != null && Model.ContainsExtension(null))
                {
                    Model.ModelType = ModelType.CustomizedModel;
                }
            }
        }

        [XmlAttribute("extension"), Description("Customized objects should have this property set to the name of a ModelExtension. This is in order to distinguish between several model  extensions loaded."), ReadOnly(true),
        Category("Read-Only"), DefaultValue("")]
        public virtual string ExtensionName
        {
            get
            {
                return extensionName;
            }
            set
            {
                if (extensionName == value)
                {
                    return;
                }

                extensionName = value;
                IsModified = true;
            }
        }

        [XmlAttribute("deprecated"), Description("Set the object to deprecated. This may create warnings when its used and may prohibit a report from being updated/saved."),
        Category("Advanced"), DefaultValue(false)]
        public virtual bool Deprecated
        {
            get
            {
                return deprecated;
            }
            set
            {
                // No equality check here, so setting the same value still marks the model
                // modified.
                deprecated = value;
                IsModified = true;
            }
        }

        /// <summary>
        /// Shared by all subclasses and not thread-safe; concurrent construction could hand out
        /// duplicate ids.
        /// </summary>
        protected static int nextId = 1;

        [Browsable(false)]
        public virtual PropertyChangeCollection PropertyChanges { get; set; }

        /// <summary>
        /// This is an internal dictionary used when applying a custommodel to the API.
        /// It is used to store changes in the API model tree which are not applied to the custom model (yet).
        /// If values are changed in a metaModel they are kept in a dictionary in the model level until clearBaseModel is called.
        /// This is because there could be multiple changes on one property until ClearBaseModel is called.
        /// New  values are stored in the property and is handled in a way normally does when changinng metadata properties (e.g. NotifyChange & IsModified).
        /// However, when some property is changed in a named collection such as Dimensions, the collection must be resorted. The property is changed and the SaveBaseModelValue is called
        /// which means that the original value is saved. After this a call to the sort method is made.
        /// This means that two values are altered, which is bad when iterating over the collection. To handle this, each dimensions has a unique id in the form of a static variable.
        /// This variable is increased when a new object is instantiated. IEnumerable.FirstOrDefault function is used to iterate over a collection.
        /// This function stops iterating when the first object is found. If the sorting changes two objects (the worst case scenario) one of them is found during the iteration.
        /// This way, changes in the sorting of the collection can be handled.
        /// When a model is extended, all metadata objects are included in the base model and may have customization properties.
        /// When the extensionmodel is applied to the apimodel, customizations may change, and consequently the correct object must be found in the base model.
        /// It is not possible to use the name property as identifier since the name property could be changed.
        /// To find original metaObject when properties are changed, the InternalId property is used..
        /// </summary>
        [XmlIgnore, Browsable(false)]
        internal Dictionary<string, object> BaseModelValues { get; set; }

        [XmlIgnore, Browsable(false)]
        public virtual bool IsValidOrNotChecked
        {
            get
            {
                return (errorType == ErrorType.None || errorType == ErrorType.NotChecked);
            }
        }

        [XmlIgnore, Browsable(false)]
        public virtual bool IsValid
        {
            get
            {
                return (errorType == ErrorType.None);
            }
        }

        /// <summary>
        /// Get-only, so it is assigned only in the constructors. Hash codes and base-model lookups
        /// depend on it, and it stays fixed even when Name changes.
        /// </summary>
        [XmlIgnore, Browsable(false)]
        public virtual int InternalId { get; }

        /// <summary>
        /// Returns true if the object has not been checked.
        /// </summary>
        [XmlIgnore, Browsable(false)]
        public virtual bool IsNotChecked
        {
            get
            {
                return (errorType == ErrorType.NotChecked);
            }
        }

        /// <summary>
        /// Some objects are protected (not to be deleted) like some internal factsets.
        /// </summary>
        [XmlIgnore, Browsable(false)]
        public bool Protected { get; set; }

        [XmlIgnore, Browsable(false)]
        public virtual ErrorType ErrorType
        {
            get
            {
                return errorType;
            }

            set
            {
                errorType = value;
            }
        }

        [XmlIgnore, Browsable(false)]
        public virtual string[] ErrorParameters
        {
            get
            {
                return errorParameters;
            }
        }

        /// <summary>
        /// Modified is true if the object has been changed and needs to be updated.
        /// </summary>
        [XmlIgnore, Browsable(false)]
        public virtual bool IsModified
        {
            // Modification is tracked on the owning model, not the object. With no Model, reads
            // give false and writes are dropped.
            get
            {
                return Model != null ? Model.IsModified : false;
            }
            set
            {
                if (Model != null)
                {
                    Model.IsModified = value;
                }
            }
        }

        [XmlIgnore, Browsable(false)]
        public virtual bool HasDynamicCheck
        {
            get
            {
                return true;
            }
        }

        [XmlIgnore, Browsable(false)]
        public virtual MetaModel Model { get; set; } // Each meta object knows "owner" model.

        [XmlIgnore, Browsable(false)]
        public virtual string LongName
        {
            get
            {
                return name;
            } // Override this one to get "long" name.
        }

        [XmlIgnore, Browsable(false)]
        public virtual string ObjectType
        {
            get { return GetType().Name; }
        }

        [XmlIgnore, Browsable(false)]
        internal virtual string ShortObjectType
        {
            get
            {
                // Takes the first and last letters of the type name, upper-cased. For example,
                // "MetaDimension" gives "MN". Two types with the same first and last letter share
                // a code. The type name must be at least one character long.
                string s = ObjectType;
                return (s.Substring(0, 1) + s.Substring(s.Length - 1)).ToUpper();
            }
        }

        /// <summary>
        ///     Short term reference used for searching the correct term. </summary>
        [XmlIgnore, Browsable(false)]
        internal virtual string ShortTermRef
        {
            get
            {
                return Name + "." + ShortObjectType;
            }
        }

        /// <summary>
        ///     Represents the wild card term used for all dimension templates (DimTemplate is the dfault template name).</summary>
        [XmlIgnore, Browsable(false)]
        public virtual string TemplateTermRef
        {
            get
            {
                // For example, Name "Region" on a MetaDimension gives "*.Region.MN".
                return "*." + Name + "." + ShortObjectType;
            }
        }

        /// <summary>
        /// During startup of the application and when checking meta objects, TermRef will include the current culture code. If several cultures are used, this will be included in the reference; Name.ObjectType.Culture
        /// </summary>
        string _termRef;

        [XmlIgnore, Browsable(false)]
        public virtual string TermRef
        {
            get
            {
                // An explicit reference set through SetTermRef wins. Otherwise it is built from
                // LongName, so it follows renames.
                if (String.IsNullOrEmpty(_termRef))
                {
                    return LongName + "." + ShortObjectType;  // LongName includes dimension name for attributes, hierarchies and columns. 
                }
                return _termRef;
            }
        }

        [XmlIgnore, Browsable(false)]
        public virtual string CheckResult
        {
            get
            {
                switch (errorType)
                {
                    case ErrorType.None: return string.Empty;
                    case ErrorType.NotChecked: return "Not possible to check.";
                    case ErrorType.EmptyDimension: return "Empty dimension.";
                    case ErrorType.EmptyLinkTo: return "Target dimension attribute missing.";
                    case ErrorType.EmptyModule: return "The module has no dimensions.";
                    case ErrorType.InvalidObjectName: return "Name is not valid.";
                    // These formats index ErrorParameters directly. SetError must have been given
                    // at least three parameters for MissingColumn, two for MissingTable and one
                    // for ReqObjectsQuery, or this getter throws.
                    case ErrorType.MissingColumn: return string.Format("Database column {0}.{1}.{2} missing.", ErrorParameters[0], ErrorParameters[1], ErrorParameters[2]);
                    case ErrorType.MissingLinkFrom: return "The origin dimension is missing.";
                    case ErrorType.MissingLinkFromAttributes: return "Attribute(s) missing in the origin dimension.";
                    case ErrorType.MissingLinkTo: return "The target dimension is missing.";
                    case ErrorType.MissingLinkToAttributes: return "Attribute(s) missing in the target dimension.";
                    case ErrorType.MissingTable: return string.Format("Database table is missing: {0}.{1}", ErrorParameters[0], errorParameters[1]);
                    case ErrorType.ReferenceErrorKpi: return "Error in a KPI reference to dimension/attribute.";
                    case ErrorType.SyntaxErrorAutoCondition: return "Syntax error in the property AutoCondition.";
                    case ErrorType.SyntaxErrorBasedOn: return "Syntax error in the property BasedOn.";
                    case ErrorType.SyntaxErrorLinkFormula: return "Syntax error in the Link formula.";
                    case ErrorType.ReqObjectsQuery: return string.Format("Not in use according to RequiredObjects query. {0}", ErrorParameters[0]);
                    default:
                        return string.Empty;
                }
            }
        }

        [XmlIgnore, Browsable(false)]
        public virtual DisplayType DisplayType
        {
            get
            {
                return DisplayType.None;
            }
        }

        /// <summary>
        /// The name of the template which defines the object
        /// Is empty if the template has not defined the object
        /// </summary>
        [XmlIgnore, Browsable(false)]
        public virtual string TemplateUsed { get; set; }
        #endregion Properties

        public virtual void RemoveTerm()
        {
            // Model must be set, or this throws. The term is removed from every dictionary and
            // from each dictionary's extensions.
            Model.TermDictionaries?.ForEach(td =>
            {
                td.Remove(TermRef);
                td.TermDictionaryExtensions?.ForEach(tdx => tdx.Remove(TermRef));
            });
        }

        internal void SaveBaseModelValue(string propertyName, object oldValue)
        {
            if (BaseModelValues == null)
            {
                BaseModelValues = new Dictionary<string, object>();
            }

            // Only the first old value is kept per property, so repeated changes before the base
            // model is cleared still restore the original.
            if (!BaseModelValues.ContainsKey(propertyName))
            {
                BaseModelValues.Add(propertyName, oldValue);
            }
        }

        /// <summary>
        /// The value of the property is added to the internal dictionary
        /// </summary>
        internal void SaveBaseModelValue(string propertyName)
        {
            var oldValue = GetPropertyValue(propertyName);
            SaveBaseModelValue(propertyName, oldValue);
        }

        internal void RestoreBaseModelValue(string propertyName)
        {
            if (BaseModelValues != null && BaseModelValues.ContainsKey(propertyName))
            {
                // Writes the saved value back through reflection. This goes through the property
                // setter, so it can mark the model modified again.
                SetPropertyValue(propertyName, BaseModelValues[propertyName]);
            }
        }

        public virtual MetaBase FindTemplateUsed(MetaModel model)
        {
            return null;
        }

        public virtual void SetValid()
        {
            errorType = ErrorType.None;
        }

        public override int GetHashCode()
        {
            // The hash is the InternalId, so it stays stable across renames. Equals is not
            // overridden and still uses reference equality.
            return InternalId;
        }

        public string GetTypeName()
        {
            return ObjectType;
        }

        public void SetTermRef(string termRef)
        {
            _termRef = termRef;
        }

        protected virtual void ChangeName(string newName)
        {
            name = newName;
            IsModified = true;
        }

        public override string ToString()
        {
            return name;
        }

        public virtual int CompareTo(MetaBase meta2)
        {
            // Culture-sensitive compare. This differs from the ordinal compare used by
            // CompareTermRef and SortByName.
            return string.Compare(Name, meta2.Name);
        }

        /// <summary>
        /// Sequencenumbers with zero as value are lest prioritized
        /// </summary>
        internal int CompareSequenceNumber(MetaBase meta2)
        {
            // Zero means no sequence number, so these items sort after all numbered ones. For
            // example, 3, 0, 1 orders as 1, 3, 0.
            if (sequenceNumber != 0 && meta2.sequenceNumber == 0)
            {
                return -1;
            }
            else if (sequenceNumber == 0 && meta2.sequenceNumber != 0)
            {
                return 1;
            }
            else
            {
                return sequenceNumber.CompareTo(meta2.sequenceNumber);
            }
        }

        public static int CompareTermRef(MetaBase mb1, MetaBase mb2)
        {
            // Nulls sort last. When both are null this returns 1, not 0.
            if (mb1 != null && mb2 != null)
            {
                return string.CompareOrdinal(mb1.TermRef, mb2.TermRef);
            }

            return mb1 == null ? 1 : -1;
        }

        public void SetError(ErrorType err, params string[] errParams)
        {
            DimensionAttribute attr = this as DimensionAttribute;

            // Errors are ignored on dimension attributes whose FormulaType is Null, so they keep
            // their current state.
            if (attr != null && attr.FormulaType == FormulaType.Null)
            {
                return;
            }

            errorType = err;
            errorParameters = errParams;
        }

        public void CopyProperties(MetaBase mb)
        {
            // Copies the fields directly, bypassing the setters, so no change notification or
            // modified flag is triggered.
            name = mb.Name;
            description = mb.Description;
            defaultDisplayName = mb.DefaultDisplayName;
            customization = mb.Customization;
            sequenceNumber = mb.SequenceNumber;
            extensionName = mb.ExtensionName;
            Protected = mb.Protected;
        }

        public virtual object GetCustomizedPropertyValue(string property)
        {
            // A recorded property change takes precedence over the live value. A change whose
            // value is null cannot override it.
            return  GetChangedValue(property) ?? GetPropertyValue(property);
        }


        /// <summary>
        /// Uses reflection to get a value by its name
        /// </summary>
        public object GetPropertyValue(string property)
        {
            PropertyInfo propertyInfo = GetType().GetProperty(property);
            return propertyInfo != null ? propertyInfo.GetValue(this, null) : null;
        }

        public bool IsStringProperty(string property)
        {
            PropertyInfo propertyInfo = GetType().GetProperty(property);
            return propertyInfo != null && propertyInfo.PropertyType.Equals(typeof(string));
        }

        public object GetChangedValue(string property)
        {
            if (PropertyChanges == null)
            {
                return null;
            }

            foreach (PropertyChange pc in PropertyChanges)
            {
                object value = pc.GetValue(property);
                if (value != null)
                {
                    return value;
                }
            }

            return null;
        }

        /// <summary>
        /// Uses reflection to set a property value by its name.
        /// </summary>
        public virtual void SetPropertyValue(string property, object value)
        {
            PropertyInfo propInfo = GetType().GetProperty(property);
            if (propInfo == null)
            {
                return;
            }

            if (propInfo.PropertyType.IsEnum)
            {
                if (value is string)
                {
                    // String values are parsed by member name for enum properties, and Enum.Parse
                    // is case-sensitive here. An unknown name throws.
                    object enumValue = Enum.Parse(propInfo.PropertyType, (string)value);
                    propInfo.SetValue(this, enumValue, null);
                }
                else
                {
                    propInfo.SetValue(this, value, null);
                }
            }
            else
            {
                // DBNull is turned into null so values read from a database can be assigned.
                propInfo.SetValue(this, Convert.IsDBNull(value) ? null : value, null);
            }
        }

        /// <summary>
        /// Apply property changes (or all) to this object.
        /// </summary>
        public virtual void ApplyPropertyChanges(bool remove, bool customizedOnly)
        {
            if (PropertyChanges == null)
            {
                return;
            }

            // Iterates backwards so RemoveAt does not shift items that have not been visited yet.
            for (int i = PropertyChanges.Count - 1; i >= 0; i--)
            {
                PropertyChange change = PropertyChanges[i];
                if (!customizedOnly || change.PropertyChangeType == PropertyChangeType.Customization)
                {
                    change.Apply();

                    if (remove)
                    {
                        PropertyChanges.RemoveAt(i);
                    }
                }
            }

            // An emptied list is reset to null, matching the null state the other members test
            // for.
            if (PropertyChanges.Count == 0)
            {
                PropertyChanges = null;
            }
        }

        /// <summary>
        /// Clear customizations (or all) from this object. 
        /// </summary>
        public void RemovePropertyChanges(MetaBaseList removedObjects)
        {
            if (PropertyChanges == null)
            {
                return;
            }

            for (int i = PropertyChanges.Count - 1; i >= 0; i--)
            {
                PropertyChanges[i].Remove(removedObjects);
            }

            PropertyChanges = null;
        }

        public void NotifyChange(ChangeType chType)
        {
            NotifyChange(chType, null, null, null);
        }

        public void NotifyChange(ChangeType chType, string propertyName, object oldValue, object newValue)
        {
            MetaPropertyAttribute metaPropertyAttribute = null;
            switch (chType)
            {
                case ChangeType.None:
                    return; // Do nothing.

                case ChangeType.PropertyChanged:
                    // Reference comparison on the boxed objects. Equal strings or boxed values
                    // held in different objects still count as a change.
                    if (oldValue == newValue)
                    {
                        return;
                    }

                    // Renames are forwarded so dimensions and attributes can update whatever
                    // depends on the old name.
                    if (propertyName == "Name")
                    {
                        var dimAttr = this as DimensionAttribute;
                        if (dimAttr != null)
                        {
                            dimAttr.NameHasChanged((string)oldValue, (string)newValue);
                        }

                        MetaDimension dim = this as MetaDimension;
                        if (dim != null)
                        {
                            dim.NameHasChanged((string)oldValue, (string)newValue);
                        }
                    }

                    break;
            }

            // No matter what: 
            // - The customization flag, ExtensionName, IsModified and IsValidated has to be set right (and saved with custom changes if any)
            // - If the meta object is marked as "customized", it can keep that flag as long as any change is applied. 
            //   But it can only apply when the changemode is the same (we can't have mix of custom changes and base changes within one customized object)
            if (Customization == Customization.Customized)
            {
                if (chType == ChangeType.ObjectAdded)
                {
                    Customization = Customization.Customized;
                }
            }
            else if (Customization == Customization.Standard && Model.ChangeMode == ChangeMode.Custom)       // Special case: See note above
            {
                if (chType == ChangeType.PropertyChanged)
                {
                    if (!String.IsNullOrEmpty(propertyName))
                    {
                        metaPropertyAttribute = AttributeHelper.GetMetaProperty(GetType(), propertyName);
                    }

                    // In custom change mode, only properties marked Customizable are recorded as
                    // custom changes. All others change the base values directly.
                    if (metaPropertyAttribute != null && metaPropertyAttribute.Customizable)
                    {
                        PropertyChange.SaveCustomChange(Model.ExtensionName, this, propertyName, newValue, oldValue);
                    }
                }
                else if (chType == ChangeType.ObjectAdded)
                {
                    Customization = Customization.Customized;
                }
            }

            // Every path except ChangeType.None and an unchanged value ends by marking the model
            // modified.
            IsModified = true;
        }

        public virtual string GetDisplayTypeName(bool initialCaps)
        {
            switch (DisplayType)
            {
                case DisplayType.Dimension:
                case DisplayType.MiniTable:
                    return initialCaps ? "Dimension" : "dimension";

                case DisplayType.DimensionTemplate:
                    return initialCaps ? "Dimension Template" : "dimension template";

                case DisplayType.DimensionAttribute:
                case DisplayType.FactsetAttribute:
                    return initialCaps ? "Attribute" : "attribute";

                case DisplayType.DimensionAttributeTemplate:
                case DisplayType.FactsetAttributeTemplate:
                    return initialCaps ? "Attribute Template" : "attribute template";

                case DisplayType.Factset:
                    return initialCaps ? "Factset" : "factset";

                case DisplayType.Link:
                    return initialCaps ? "Link" : "link";

                case DisplayType.LinkTemplate:
                    return initialCaps ? "Link Template" : "link template";

                case DisplayType.MetaModel:
                    return initialCaps ? "Model" : "model";

                case DisplayType.FunctionDefinition:
                    return initialCaps ? "Function Definition" : "function definition";

                case DisplayType.TermDictionary:
                    return initialCaps ? "Term dictionary" : "term dictionary";

                case DisplayType.Module:
                    return initialCaps ? "Module" : "module";

                case DisplayType.TermDictionaryExtension:
                    return initialCaps ? "Term Dictionary Extension" : "term dictionary extension";

                case DisplayType.PropertyChange:
                    return initialCaps ? "Property Change" : "property change";

                case DisplayType.MetaParameter:
                    return initialCaps ? "Meta Parameter" : "meta parameter";

                case DisplayType.MetaParameterPrompt:
                    return initialCaps ? "Meta Parameter prompt" : "meta parameter prompt";

                default:
                    return "???";
            }
        }

        #region Naming conventions

        public string SqlName
        {
            // Brackets are added as given. A name containing ']' is not escaped.
            get { return "[" + Name + "]"; }
        }

        public string SqlPrefix
        {
            get { return "[" + Name + "]."; }
        }

        #endregion        
    }
}
