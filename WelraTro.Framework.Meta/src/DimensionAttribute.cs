/*
 * Models one attribute of a metadata dimension: a column, measure, key or template whose settings
 * are serialized as XML attributes and shown by category in a property grid. Each setter of a
 * stored setting ignores an unchanged value and otherwise sets IsModified before storing it. The
 * GenericName setter also updates the owning collection's alias lookup. Parent, LongName,
 * DisplayType, IsTemplate and Customization are derived from the owning MetaDimension, and most of
 * them dereference it directly, so it must be assigned first. Expand clones a template attribute
 * into a target dimension, and Remove detaches an attribute together with the unprotected links
 * that reference it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;

using WelraTro.Framework.Meta;
using WelraTro.Framework.Meta.Custom;
using WelraTro.Toolkit;

namespace WelraTro.Framework.Meta
{
  #region class DimensionAttribute
  #region Class declaration
  [XmlRoot("DimensionAttribute")]
  [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed. Suppression is OK here.")]
  public class DimensionAttribute : MetaBase
  {
    #endregion

    #region protected attributes
    /// <summary>
    /// Backing fields are protected so derived classes can reach them directly. Code inside this
    /// class that reads a field rather than its property skips the property's logic, for example
    /// the normalization in the AttributeType getter.
    /// </summary>
    protected string formula;
    protected FormulaType formulaType;
    protected DimensionAttributeType attributeType;
    protected DataType dataType;
    protected string defaultValue;
    protected string createColumn;
    protected Visibility visibility;
    protected int lookupDisplay;
    protected bool lookupGroup;
    protected string requiredObjectList;
    protected string configName;
    protected DefaultableBoolean autoCreateParameter;
    protected string genericName;
    protected StorageType storageType;
    protected string storageExpression;
    protected int drilldownOrder;
    protected string masterAttribute;
    protected TreeType treeType;
    protected string lookupRedirectAttribute;

    /// <summary>
    /// Backs DataChat. The copy constructor copies it through the DataChat getter.
    /// </summary>
    protected bool _dataChat;
    #endregion

    #region constructor + destructor
    //------------------------------------------------------------------------------
    public DimensionAttribute()
    {
      // Each default here equals the value in the matching [DefaultValue] attribute, so
      // XmlSerializer leaves these properties out of the output until they change. For example,
      // drilldownOrder -1 matches DefaultValue(-1) on DrilldownOrder.
      attributeType = DimensionAttributeType.Group;
      formula = String.Empty;
      formulaType = FormulaType.SqlColumn;
      visibility = Visibility.Always;
      dataType = DataType.Dynamic;
      defaultValue = String.Empty;
      createColumn = String.Empty;
      lookupDisplay = 0;
      lookupGroup = false;
      requiredObjectList = String.Empty;
      configName = String.Empty;
      autoCreateParameter = DefaultableBoolean.Default;
      storageType = StorageType.None;
      storageExpression = null;
      drilldownOrder = -1;
      masterAttribute = null;
    }
    //------------------------------------------------------------------------------
    public DimensionAttribute(DimensionAttribute attr)
      : base(attr)
    {
      // Most values are read through the public getters, so the AttributeType normalization
      // applies. A stored value outside the five recognized types arrives here as Group.
      attributeType = attr.AttributeType;
      formula = attr.Formula;
      formulaType = attr.FormulaType;
      visibility = attr.Visibility;
      dataType = attr.DataType;
      defaultValue = attr.DefaultValue;
      createColumn = attr.CreateColumn;
      lookupDisplay = attr.LookupDisplay;
      lookupGroup = attr.LookupGroup;
      requiredObjectList = attr.RequiredObjects;
      configName = attr.ConfigName;
      autoCreateParameter = attr.AutoCreateParameter;
      // The description field is inherited. It is copied from the source's Description property.
      description = attr.Description;
      storageType = attr.StorageType;
      storageExpression = attr.StorageExpression;
      drilldownOrder = attr.DrilldownOrder;
      masterAttribute = attr.masterAttribute;
      treeType = attr.treeType;
      _dataChat = attr.DataChat;
      SetValid();
    }
    #endregion

    #region public properties
    //------------------------------------------------------------------------------
    //GenericName property
    [Category("Advanced")]
    [Description("Generic name")]
    [DefaultValue("")]
    public string GenericName {
      // Expand sets this property explicitly on a clone, because the copy constructor does not
      // assign genericName.
      get {
        return genericName;
      }
      set {
        if (value == genericName) {
          return;
        }
        // The collection is notified before genericName is overwritten because ChangeGenericName
        // reads the current GenericName to find the old alias key. When ParentCollection is null,
        // for example on a fresh clone, only the field changes.
        if (ParentCollection != null) {
          ParentCollection.ChangeGenericName(this, value);
        }
        IsModified = true;
        genericName = value;
      }
    }
    //------------------------------------------------------------------------------
    //Formula property
    [XmlAttribute("formula")]
    [Category("Common"), Description("The SQL, RQL or constant expression used to evaluate this attribute. See also FormulaType.")]
    [WelraTro.Framework.Meta.Custom.MetaProperty(Customizable = true, SystemDependent = true)]
    [DefaultValue("")]
    [Editor("WelraTro.MetaDesignerUI.PropertyEditors.SqlPropertyEditor", typeof(System.Drawing.Design.UITypeEditor))]
    public string Formula {
      get {
        return formula;
      }
      set {
        if (formula == value) {
          return;
        }
        IsModified = true;
        formula = value;
      }
    }
    //------------------------------------------------------------------------------
    //Visibility property
    [XmlAttribute("visibility")]
    [Category("Common"), Description("The visibility of this attribute in the module bar of the SOLRODOR applications.")]
    [WelraTro.Framework.Meta.Custom.MetaProperty(Customizable = true, SystemDependent = true)]
    [DefaultValue(Visibility.Always)]
    public Visibility Visibility {
      get {
        return visibility;
      }
      set {
        if (value == visibility) {
          return;
        }
        IsModified = true;
        visibility = value;
      }
    }
    //------------------------------------------------------------------------------
    //FormulaType property
    [XmlAttribute("formulaType")]
    [Category("Common"), Description("Determines whether the Formula attribute is expressed in SQL or RQL or is constant")]
    [WelraTro.Framework.Meta.Custom.MetaProperty(Customizable = true, SystemDependent = true)]
    [DefaultValue(FormulaType.SqlColumn)]
    public FormulaType FormulaType {
      get {
        return formulaType;
      }
      set {
        if (value == formulaType) {
          return;
        }
        IsModified = true;
        formulaType = value;
      }
    }
    //------------------------------------------------------------------------------
    //AttributeType property
    [XmlAttribute("attributeType")]
    [Category("Common"), Description("Determines the usage of this attribute in queries.")]
    [WelraTro.Framework.Meta.Custom.MetaProperty(Customizable = true, SystemDependent = true)]
    [DefaultValue(DimensionAttributeType.Group)]
    public DimensionAttributeType AttributeType
    {
      get
      {
        // Only these five types are returned as stored; any other value reads back as Group. The
        // setter stores the raw value, and IsMeasure and IsPrimaryKey test the raw field.
        switch (attributeType)
        {
          case DimensionAttributeType.PrimaryKey:
          case DimensionAttributeType.ForeignKey:
          case DimensionAttributeType.Measure:
          case DimensionAttributeType.Group:
          case DimensionAttributeType.AttributeTemplate:
            return attributeType;
        }
        return DimensionAttributeType.Group;
      }
      set {
        if (value == attributeType) {
          return;
        }
        IsModified = true;
        attributeType = value;
      }
    }
    //------------------------------------------------------------------------------
    //DataType property
    [XmlAttribute("dataType")]
    [Category("Common"), Description("The data type of this attribute.")]
    [WelraTro.Framework.Meta.Custom.MetaProperty(Customizable = true, SystemDependent = true)]
    [DefaultValue(DataType.Dynamic)]
    public DataType DataType {
      get {
        return dataType;
      }
      set {
        if (value == dataType) {
          return;
        }
        IsModified = true;
        dataType = value;
      }
    }
    //------------------------------------------------------------------------------
    //DefaultValue property
    [XmlAttribute("defaultValue")]
    [Category("Advanced")]
    [Description("The default value of this attribute.")]
    [WelraTro.Framework.Meta.Custom.MetaProperty(Customizable = true, SystemDependent = true)]
    [DefaultValue("")]
    public string DefaultValue {
      get {
        return defaultValue;
      }
      set {
        if (value == defaultValue) {
          return;
        }
        IsModified = true;
        defaultValue = value;
      }
    }
    //------------------------------------------------------------------------------
    //CreateColumn property
    [XmlAttribute("createColumn")]
    [Category("Advanced")]
    [Description("The SQL column definition on how to create this column.")]
    [WelraTro.Framework.Meta.Custom.MetaProperty(Customizable = true, SystemDependent = true)]
    [DefaultValue("")]
    public string CreateColumn {
      get {
        return createColumn;
      }
      set {
        if (value == createColumn) {
          return;
        }
        IsModified = true;
        createColumn = value;
      }
    }
    //------------------------------------------------------------------------------
    [XmlAttribute("reqObjects")]
    [Category("Advanced"), Description("List of database objects used at runtime to verify that the attribute is valid. Format: <object>, <object>, ...  where object can be schema.table.column, table.column or column. If CheckAgainstDatabase=true and one or more of the objects is not found in the database, the attribute is removed from the runtime model.")]
    [WelraTro.Framework.Meta.Custom.MetaProperty(Customizable = true, SystemDependent = true)]
    [DefaultValue("")]
    public string RequiredObjects {
      get {
        return requiredObjectList;
      }
      set {
        if (value == requiredObjectList) {
          return;
        }
        IsModified = true;
        requiredObjectList = value;
      }
    }
    //------------------------------------------------------------------------------
    //LookupDisplay property
    [XmlAttribute("lookupDisplay")]
    [Category("Common")]
    [Description("The lookup display contains the attributes with LookupDisplay > 0. The display is ordered by LookupDisplay.")]
    [WelraTro.Framework.Meta.Custom.MetaProperty(Customizable = true, SystemDependent = true)]
    [DefaultValue(0)]
    public int LookupDisplay {
      get {
        return lookupDisplay;
      }
      set {
        if (value == lookupDisplay) {
          return;
        }
        IsModified = true;
        lookupDisplay = value;
      }
    }
    //------------------------------------------------------------------------------
    [XmlAttribute("lookupGroup")]
    [Category("Advanced"), Description("The query for lookup data retrieves the LookupDisplay attributes with grouping if true, without if false.")]
    [WelraTro.Framework.Meta.Custom.MetaProperty(Customizable = true, SystemDependent = true)]
    [DefaultValue(false)]
    public bool LookupGroup {
      get {
        return lookupGroup;
      }
      set {
        if (value == lookupGroup) {
          return;
        }
        IsModified = true;
        lookupGroup = value;
      }
    }
    //------------------------------------------------------------------------------
    //ConfigName property
    [XmlAttribute("configName")]
    [Category("Advanced"), Description("Only for templates: If nonblank, must match a DimSegConfig name for the template to be expanded.")]
    [DefaultValue("")]
    public string ConfigName {
      get {
        return configName;
      }
      set {
        if (value == configName) {
          return;
        }
        IsModified = true;
        configName = value;
      }
    }
    //------------------------------------------------------------------------------
    //AutoCreateParam property
    [XmlAttribute("autoCreateParam")]
    [Category("Advanced"), Description("The reporting applications create parameters automatically for this dimension if the value is true.")]
    [DefaultValue(DefaultableBoolean.Default)]
    public DefaultableBoolean AutoCreateParameter {
      get {
        return autoCreateParameter;
      }
      set {
        if (autoCreateParameter == value) {
          return;
        }
        IsModified = true;
        autoCreateParameter = value;
      }
    }

    //------------------------------------------------------------------------------
    //Custom property (Customized / Standard)
    [XmlAttribute("custom")]
    [Category("Advanced"), Description("All attributes in a base model have this property set to Standard. Attributes which are added in a customized model have the value Customized.")]
    [ReadOnly(true)]
    [DefaultValue(Customization.Standard)]
    public override Customization Customization {
      get {
        // The owning dimension's customization wins when it is anything other than Standard. For
        // example, a Standard attribute in a Customized dimension reads Customized. The setter
        // still compares against and writes only the attribute's own field.
        if ((MetaDimension != null) && (MetaDimension.Customization != Customization.Standard)) {
          return MetaDimension.Customization;
        }
        return customization;
      }
      set {
        if (customization == value) {
          return;
        }
        IsModified = true;
        customization = value;
      }
    }

    //------------------------------------------------------------------------------
    //StorageType property
    [XmlAttribute("storageType")]
    [Category("Advanced"), Description("The storage type of this attribute.")]
    [WelraTro.Framework.Meta.Custom.MetaProperty(Customizable = true)]
    [DefaultValue(StorageType.None)]
    public StorageType StorageType {
      get {
        return storageType;
      }
      set {
        if (value == storageType) {
          return;
        }
        IsModified = true;
        storageType = value;
      }
    }

    //------------------------------------------------------------------------------
    //StorageExpression property
    [XmlAttribute("storageExpression")]
    [Category("Advanced"), Description("The conversion expression for storage value. A list of 'AttrName:Value' expressions, separated by semicolons.")]
    [WelraTro.Framework.Meta.Custom.MetaProperty(Customizable = true)]
    [DefaultValue(null)]
    public string StorageExpression {
      get {
        return storageExpression;
      }
      set {
        if (value == storageExpression) {
          return;
        }
        IsModified = true;
        storageExpression = value;
      }
    }

    //------------------------------------------------------------------------------
    //DrillDown Order property
    [XmlAttribute("drilldownOrder")]
    [Category("Common"), Description("If this attribute is > 0, the attribute is included in drilldowns, sequence according to the value of the attribute.")]
    [WelraTro.Framework.Meta.Custom.MetaProperty(Customizable = true)]
    [DefaultValue(-1)]
    public int DrilldownOrder {
      get {
        return drilldownOrder;
      }
      set {
        if (value == drilldownOrder) {
          return;
        }
        IsModified = true;
        drilldownOrder = value;
      }
    }
    //------------------------------------------------------------------------------
    //Master attribute property
    [XmlAttribute("masterAttribute")]

    [Category("Advanced"), Description("Points to attribute in master dimension which aggregates detail values")]
    [DefaultValue(null)]
    public string MasterAttribute {
      get {
        return masterAttribute;
      }
      set {
        if (value == masterAttribute) {
          return;
        }
        IsModified = true;
        masterAttribute = value;
      }
    }

    /// <summary>
    /// There is no [DefaultValue] here, unlike the neighbouring properties. The copy constructor
    /// leaves this value unset.
    /// </summary>
    [XmlAttribute("lookupRedirectAttribute")]
    [Description("Attributes used for Initial Parameters should use this to set lookup on a seperate attribute.")]
    public virtual string LookupRedirectAttribute {
      get {
        return lookupRedirectAttribute;
      }
      set {
        if (lookupRedirectAttribute == value) {
          return;
        }
        lookupRedirectAttribute = value;
        IsModified = true;
      }
    }

    //------------------------------------------------------------------------------
    //treetype property
    [XmlAttribute("treetype")]
    [Category("Advanced"), Description("Determines the usage of this attribute in trees. Only useful on tree dimensions.")]
    [WelraTro.Framework.Meta.Custom.MetaProperty(Customizable = true, SystemDependent = true)]
    [DefaultValue(TreeType.None)]
    public TreeType TreeType {
      get {
        return treeType;
      }
      set {
        if (treeType == value) {
          return;
        }
        IsModified = true;
        treeType = value;
      }
    }
    //------------------------------------------------------------------------------
    //DataChat present
    [XmlAttribute("dataChat")]
    [Category("Advanced"), Description("If true, the attribute is included in the data chat.")]
    [DefaultValue(false)]
    public bool DataChat {
      get {
        return _dataChat;
      }
      set {
        if (value == _dataChat) {
          return;
        }
        IsModified = true;
        _dataChat = value;
      }
    }

    #endregion
    //------------------------------------------------------------------------------
    #region public methods

    //------------------------------------------------------------------------------
    [XmlIgnore, Category("Read-Only")]
    public bool IsDefaultAttribute {
      get {
        // This is a reference comparison against the dimension's designated default attribute. It
        // needs MetaDimension to be assigned.
        return MetaDimension.DefaultAttribute == this;
      }
    }
    #region implementation of MetaBase
    //------------------------------------------------------------------------------
    [Browsable(false)]
    [XmlIgnore]
    public override MetaBase Parent {
      get {
        return MetaDimension;
      }
    }
    //------------------------------------------------------------------------------
    [Browsable(false), XmlIgnore]
    public MetaDimension MetaDimension { get; set; }
    //------------------------------------------------------------------------------
    [Browsable(false)]
    [XmlIgnore]
    public DimensionAttributeCollection ParentCollection { get; set; }
    //------------------------------------------------------------------------------
    [XmlIgnore, Browsable(false)]
    public bool IsTemplate
    {
      get
      {
        // Templates live in the dimension's AttributeTemplates collection rather than its regular
        // attribute collection. Membership is decided by comparing references to the
        // ParentCollection.
        return ParentCollection == MetaDimension.AttributeTemplates;
      }
    }
    //------------------------------------------------------------------------------
    // attribute formula dynmaically evaluated
    [XmlIgnore]
    [Browsable(false)]
    public override bool HasDynamicCheck
    {
      get
      {
        // base model or not checking aginst database
        if (!MetaDimension.Model.CheckAgainstDataBase || !MetaDimension.CheckAgainstDataBase) {
          // If either the model or the dimension has database checking switched off, the attribute
          // counts as dynamically checked without any further test.
          return true;
        }
        // Attribute is simple column name
        if (formulaType == FormulaType.SqlColumn || formulaType == FormulaType.Integer ||  formulaType == FormulaType.Text || formulaType == FormulaType.Real) {
          // Plain column names and constant formulas pass the check.
          return true;
        }
        if (formulaType == FormulaType.SqlExpression || formulaType == FormulaType.SqlSubquery || formulaType == FormulaType.Rql) {
          // Attribute is an calculated expression with required columns
          if (!String.IsNullOrEmpty(requiredObjectList)) {
            // Expression, subquery and Rql formulas pass only when RequiredObjects lists the
            // database objects to verify. With an empty list they fall through to false, as do
            // formula types not named here.
            return true;
          }
        }
        // other cases
        return false;
      }
    }

    //------------------------------------------------------------------------------
    //Model property (from Parent)
    [Browsable(false), XmlIgnore]
    public override MetaModel Model
    {
      get
      {
        // Model follows the owning dimension and is null while no dimension is attached. The
        // setter below discards assignments.
        return MetaDimension?.Model;
      }
      set
      {
      }
    }
    //------------------------------------------------------------------------------
    //public properties
    //------------------------------------------------------------------------------
    [Browsable(false), XmlIgnore]
    private bool IsMeasure {
      get {
        return attributeType == DimensionAttributeType.Measure;
      }
    }
    //------------------------------------------------------------------------------
    //LongName property
    [Category("Read-Only")]
    public override string LongName
    {
      get
      {
        // Example: dimension "Customer" and attribute "City" give "Customer.City".
        return MetaDimension.Name + "." + name;
      }
    }
    //------------------------------------------------------------------------------
    //DisplayType property
    [XmlIgnore, Browsable(false)]
    public override DisplayType DisplayType
    {
      get
      {
        // Outside factsets, a template also maps to FactsetAttributeTemplate. Inside a factset, a
        // non-template is split into a factset attribute or, when AttributeType is Measure, a
        // measure.
        if (MetaDimension.DimensionType != DimensionType.Factset) {
          if (IsTemplate) {
            return DisplayType.FactsetAttributeTemplate;
          }
          else {
            return DisplayType.DimensionAttribute;
          }
        }
        else {
          if (IsTemplate) {
            return DisplayType.FactsetAttributeTemplate;
          }
          else if (AttributeType != DimensionAttributeType.Measure) {
            return DisplayType.FactsetAttribute;
          }
          return DisplayType.Measure;
        }
      }
    }
    //===============================================================================
    #region protected methods

    //------------------------------------------------------------------------------
    public override MetaBase FindMatchingMetaObject(MetaModel model)
    {
      // The matching dimension in the other model is resolved first. The attribute is then looked
      // up there by dimension name and attribute name, and null is returned when the dimension has
      // no counterpart.
      MetaDimension thisDim = (MetaDimension)MetaDimension.FindMatchingMetaObject(model);
      if (thisDim == null) {
        return null;
      }
      return thisDim.Model.FindAttribute(thisDim.Name, Name);
    }
    //------------------------------------------------------------------------------
    //return whether this object is part of customer extension of partner extension
    public override bool ContainsExtension(string extensionTag)
    {
      // The raw customization field is used here, not the dimension-aware Customization property.
      // A customized attribute with no extension name matches every tag; otherwise the names must
      // be equal, or a recorded property change must belong to the tag.
      if (customization == Customization.Customized
          && (String.IsNullOrEmpty(ExtensionName)
          || ExtensionName == extensionTag)) {
        return true;
      }
      if (PropertyChanges != null && PropertyChanges.ContainsExtension(extensionTag)) {
        return true;
      }
      return false;
    }
    //------------------------------------------------------------------------------
    public int CompareTo(DimensionAttribute attr)
    {
      // Ordering is by AttributeType enum order first. Because && binds tighter than ||, sequence
      // numbers are compared when this is a primary key, or when both the dimension and the model
      // use sequence numbers. Only after that does the inherited comparison run.
      int ret = AttributeType.CompareTo(attr.AttributeType);
      if (ret != 0) {
        return ret;
      }
      if (AttributeType == DimensionAttributeType.PrimaryKey || MetaDimension.UseSequenceNumber && Model.UseSequenceNumber) {
        ret = CompareSequenceNumber(attr);
      }
      if (ret != 0) {
        return ret;
      }
      return base.CompareTo(attr);
    }
    //------------------------------------------------------------------------------
    public override void Remove(MetaBaseList removedObjects)
    {
      // Links leaving this dimension that use this attribute as a source, and links arriving here
      // that use it as a target, are removed first. Protected links stay. Both loops run backwards
      // so that indices stay valid if link.Remove drops entries from the list being walked.
      var dim = MetaDimension;
      //from attributes
      for (int i = dim.Links.Count - 1; i >= 0; --i) {
        var link = dim.Links[i];
        if (!link.Protected
            && link.FromAttributes != null
            && link.FromAttributes.Contains(this)) {
          link.Remove(removedObjects);
        }
      }
      //to attributes
      for (int i = dim.ReverseLinks.Count - 1; i >= 0; --i) {
        var link = dim.ReverseLinks[i];
        if (!link.Protected
            && link.ToAttributes != null
            && link.ToAttributes.Contains(this)) {
          link.Remove(removedObjects);
        }
      }
      // After the links, property changes are removed and the attribute is recorded in
      // removedObjects when that list is given. Its term is then dropped, and finally the
      // attribute is taken out of its collection.
      RemovePropertyChanges(removedObjects);
      removedObjects?.Add(this);
      RemoveTerm();
      ParentCollection.Remove(this);

      IsModified = true;
    }
    //------------------------------------------------------------------------------
    protected override void ChangeName(string newName)
    {
      // When the attribute already has a name and belongs to a collection, the collection re-keys
      // it and returns the name actually used, which is then passed to the base. A first naming,
      // where the current name is empty, skips the collection.
      string name = newName;
      if (ParentCollection != null && !String.IsNullOrEmpty(this.name)) {
        name = ParentCollection.ChangeName(this, newName);
      }
      base.ChangeName(name);
      IsModified = true;
    }
    //------------------------------------------------------------------------------
    public override MetaBase FindTemplateUsed(MetaModel model)
    {
      if (String.IsNullOrEmpty(TemplateUsed)) {
        return null;
      }
      // The template is searched under the dimension's own TemplateUsed when that is set, and
      // otherwise under the dimension's name. For example, a dimension expanded from template
      // "Base" looks in "Base".
      string templateDimName = String.IsNullOrEmpty(MetaDimension.TemplateUsed) ? MetaDimension.Name : MetaDimension.TemplateUsed;
      return model.FindAttributeTemplate(templateDimName, TemplateUsed);
    }
    #endregion
    //------------------------------------------------------------------------------
    //  Expand
    //------------------------------------------------------------------------------
    internal DimensionAttribute Expand(MetaDimension dim, DimensionAttributeCollection parentColl, IStringReplacer localReplacer, FreeDimensionInfo fdInfo)
    {
      // GenericName is set in the initializer because the copy constructor does not copy it. The
      // clone has no ParentCollection yet, so that setter does not touch any name dictionary.
      var newAttr = new DimensionAttribute(this) {
        Name = localReplacer.Replace(Name),
        GenericName = GenericName,
      };
      // Text properties of the clone are rewritten with the local replacer. The template's
      // LongName is then recorded as the source of the clone.
      newAttr.Replace(localReplacer);
      newAttr.TemplateUsed = this.LongName;
      newAttr.MetaDimension = dim;
      newAttr.Model = dim.Model;
      // The free-dimension visibility overrides the template's visibility only when it is
      // something other than Always.
      if (fdInfo.Visibility != Visibility.Always) {
        newAttr.Visibility = fdInfo.Visibility;
      }
      // An existing attribute with the expanded name is removed first, so the expansion replaces
      // it. Add then registers the clone's generic-name alias before ParentCollection is assigned.
      if (parentColl.Contains(newAttr.Name)) {
        parentColl.Remove(newAttr.Name);
      }
      parentColl.Add(newAttr);
      newAttr.ParentCollection = parentColl;

      // Property changes recorded on the template are replayed on the clone, passing the same
      // replacer so that replaced names stay consistent.
      if (PropertyChanges != null) {
        foreach (var change in PropertyChanges) {
          change.Apply(newAttr, localReplacer);
        }
      }
      return newAttr;
    }

    //------------------------------------------------------------------------------
    internal void Replace(IStringReplacer replacer)
    {
      // Display name, description and required objects go through plain Replace. Storage
      // expression, formula and default value go through ReplaceFilteredTokens with
      // ReservedTokens.
      DefaultDisplayName = replacer.Replace(DefaultDisplayName);
      Description = replacer.Replace(Description);
      RequiredObjects = replacer.Replace(RequiredObjects);
      StorageExpression = replacer.ReplaceFilteredTokens(StorageExpression, ReservedTokens);
      Formula = replacer.ReplaceFilteredTokens(Formula, ReservedTokens);
      DefaultValue = replacer.ReplaceFilteredTokens(DefaultValue, ReservedTokens);
    }
    //------------------------------------------------------------------------------
    public bool IsPrimaryKey()
    {
      return (attributeType == DimensionAttributeType.PrimaryKey);
    }
    //------------------------------------------------------------------------------
    public void NameHasChanged(string oldName, string newName)
    {
      // Only links that reference this attribute are told about the rename. Outgoing links receive
      // their FromName side and reverse links their ToName side.
      foreach (Link link in MetaDimension.Links) {
        if (link.FromAttributes != null && link.FromAttributes.Contains(this)) {
          link.AttributeNameHasChanged(link.FromName, oldName, newName);
        }
      }
      foreach (Link link in MetaDimension.ReverseLinks) {
        if (link.ToAttributes != null && link.ToAttributes.Contains(this)) {
          link.AttributeNameHasChanged(link.ToName, oldName, newName);
        }
      }
    }
    //------------------------------------------------------------------------------
    private static readonly string[] ReservedTokens = new string[] { "{Index}", "{Id}", "{Name}", "{LookupTable}", "{DataSource.Company}", "{DataSource.Schema}", "{Code}" };
    #endregion
    #endregion
  }
  #endregion //class DimensionAttribute
  //==============================================================================
  #region Class extensions
  public static class AttributeExtensions
  {
    /// <summary>
    /// Key and PeriodPivot storage types count as mandatory.
    /// </summary>
    public static bool IsMandatory(this DimensionAttribute attr)
    {
      return attr.StorageType == StorageType.Key || attr.StorageType == StorageType.PeriodPivot;
    }

    /// <summary>
    /// True only for the Id storage type.
    /// </summary>
    public static bool IsId(this DimensionAttribute attr)
    {
      return attr.StorageType == StorageType.Id;
    }
  }
  #endregion
}
