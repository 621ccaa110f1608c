namespace WelraTro.Framework.Meta
{
    using WelraTro.Toolkit;
    using WelraTro.Meta;
    using WelraTro.Toolkit.Collections.Generic;
    using WelraTro.Framework.Meta.Custom;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing.Design;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Xml.Serialization;
    
    /// <summary>
    /// This class contains serialized and calculated information about a meta dimension.
    /// Only properties that are valid for all dimension types are included here.
    /// </summary>
    [XmlRoot("MetaDimension")]
    public class MetaDimension : MetaBase
    {        
        #region Fields ************************************************************************************
        
        private RowAccessType _rowAccess;
        private string _genericName;
        private string _inModuleNames;
        private DimensionType _dimensionType;
        private BasedOnType _basedOnType;        
        private string _tablesInUse;
        private TemporaryStorage _temporaryStorage;
        private string _autoCondition;
        private string _autoConditionRemovalDimension;
        private string _lookupQuery;
        private string _basedOn;
        private bool _checkAgainstDatabase;
        private string _requiredObjectList;
        private string _requiredLicense;
        private string _configName;
        private string _defaultMiniTable = "";
        private string _drillDownName;
        private string _systemEnumeration;
        private bool _useSequenceNumber;
        private string _displayNameQuery;
        private string _templateQuery;
        private string _preStorage;
        private string _postStorage;
        private bool _createTable;

        private MetaParameter _parameter;

        #endregion

        #region Init ************************************************************************************

        public MetaDimension()
        {
            DimensionAttributes = new DimensionAttributeCollection();
            AttributeTemplates = new DimensionAttributeCollection();
            Parameters = new MetaParameterCollection();
            Links = new LinkCollection();
            ReverseLinks = new LinkList();
            LinkTemplates = new LinkCollection();
            PropertyChanges = null;
            _basedOn = string.Empty;
            _basedOnType = BasedOnType.SqlTable;
            _tablesInUse = string.Empty;
            _temporaryStorage = TemporaryStorage.None;
            InModules = new MetaModuleList();
            _inModuleNames = string.Empty;
            _autoCondition = string.Empty;
            _autoConditionRemovalDimension = string.Empty;
            _lookupQuery = string.Empty;
            _dimensionType = DimensionType.BaseDimension;
            _checkAgainstDatabase = true;
            _configName = string.Empty;
            _drillDownName = string.Empty;
            _systemEnumeration = string.Empty;
            _defaultMiniTable = string.Empty;
            _requiredObjectList = string.Empty;
            _requiredLicense = string.Empty;
            FreeDimensionIndex = -1;
            _useSequenceNumber = true;
            _displayNameQuery = string.Empty;
            _systemEnumeration = string.Empty;
            _rowAccess = RowAccessType.Change;
            _preStorage = string.Empty;
            _postStorage = string.Empty;
        }

        public MetaDimension(MetaDimension dim) : base(dim)
        {
            DimensionAttributes = new DimensionAttributeCollection();
            AttributeTemplates = new DimensionAttributeCollection();
            Parameters = new MetaParameterCollection();
            PropertyChanges = null;
            Links = new LinkCollection();
            ReverseLinks = new LinkList();
            LinkTemplates = new LinkCollection();
            _basedOn = dim.BasedOn;
            _basedOnType = dim.BasedOnType;
            _tablesInUse = dim._tablesInUse;
            _temporaryStorage = dim.TemporaryStorage;
            InModules = new MetaModuleList();
            _inModuleNames = dim.InModuleNames;
            SetInModules();
            _autoCondition = dim.AutoCondition;
            _autoConditionRemovalDimension = dim._autoConditionRemovalDimension;
            _lookupQuery = dim.LookupQuery;
            _dimensionType = dim.DimensionType;
            _checkAgainstDatabase = dim.CheckAgainstDataBase;
            _configName = dim.ConfigName;
            _drillDownName = dim.DrillDownName;
            _systemEnumeration = dim.SystemEnumeration;
            _defaultMiniTable = dim._defaultMiniTable;
            _requiredObjectList = dim.RequiredObjects;
            _requiredLicense = dim.RequiredLicense;
            FreeDimensionIndex = dim.FreeDimensionIndex;
            _useSequenceNumber = dim._useSequenceNumber;
            _displayNameQuery = dim._displayNameQuery;
            _rowAccess = dim.RowAccess;
            _preStorage = dim.PreStorage;
            _postStorage = dim.PostStorage;
            _createTable = dim._createTable;
            _parameter = dim._parameter;
            SetValid();
        }

        #endregion
        
        #region Properties ********************************************************************************************

        /// <summary>
        /// GenericName property
        /// Can be used in queries in order to use a dimension, independent of name
        /// </summary>
        [Category("Advanced")]
        [Description("Generic name")]
        [DefaultValue("")]
        public string GenericName
        {
            get { return _genericName; }
            set
            {
                // The parent collection is told before the field changes, so it still sees the old
                // generic name on this object.
                if (value != _genericName)
                {
                    ParentCollection?.ChangeGenericName(this, value);    
                    IsModified = true;
                    _genericName = value;
                }
            }
        }

        /// <summary>
        /// This property tells specifies how a factset is to be drilled down to other dimensions in the reporting applications
        /// </summary>
        [XmlAttribute("drillDown")]
        [Description("Drill-down from this dimension in the reporting applications may use the specified dimension.")]
        [Category("Advanced")]
        [DefaultValue("")]
        [MetaProperty(Customizable = true, SystemDependent = true)]
        public string DrillDownName
        {
            get
            {
                return _drillDownName;
            }
            set
            {
                if (value == _drillDownName)
                {
                    return;
                }
                IsModified = true;
                _drillDownName = value;
            }
        }
        
        /// <summary>
        /// This property contains a list of required database objects for the dimension.
        /// If one or more objects is not in database using CheckAgainstDatabase the dimension is not included in the runtime model
        /// To construct this list: Specify one or more objects and separate each row
        /// with a comma. An object may specified as schema.table, table or as schema.table.column or table.column or column,
        /// depending on which level you want to check for.
        /// </summary>
        [XmlAttribute("reqObjects")]
        [Description("List of database objects. Format: <object>, <object>, ...  where object can be schema.table.column, table.column or column. If CheckAgainstDatabase=true and one or more of the objects is not found in the database, the object is removed from the runtime model.")]
        [Category("Advanced")]
        [DefaultValue("")]
        [MetaProperty(Customizable = true, SystemDependent = true)]
        public string RequiredObjects
        {
            get
            {
                return _requiredObjectList;
            }
            set
            {
                if (value == _requiredObjectList)
                {
                    return;
                }
                IsModified = true;
                _requiredObjectList = value;
            }
        }

        /// <summary>
        /// This property is used to control whether the MetaDimension is available in runtime .
        /// This property allows to specify the required license to make the object. 
        /// If the license is not available the indicator is not included in the runtime model
        /// </summary>
        [XmlAttribute("reqLicense")]
        [Description("If the specified license isn't available, the object is removed from the runtime model.")]
        [Category("Advanced")]
        [DefaultValue("")]
        [MetaProperty(Customizable = true, SystemDependent = true)]
        public string RequiredLicense
        {
            get
            {
                return _requiredLicense;
            }
            set
            {
                if (value == _requiredLicense)
                {
                    return;
                }
                IsModified = true;
                _requiredLicense = value;
            }
        }

        /// <summary>
        /// BasedOn property
        /// What the MetaDimension is actually used to represent, e.g. a Ledger view
        /// </summary>
        [Description("The table, view, SQL query or RQL query on which the MetaDimension is based. Exception: if DimensionType=MiniTable, BasedOn contains the table with terms from the current dictionary.")]
        [Category("Common")]
        [XmlAttribute("basedOn")]
        [DefaultValue("")]
        [Editor("WelraTro.MetaDesignerUI.PropertyEditors.SqlPropertyEditor", typeof(UITypeEditor))]
        [MetaProperty(Customizable = true, SystemDependent = true)]
        public string BasedOn
        {
            get
            {
                // A MiniTable with no explicit BasedOn falls back to its DefaultMiniTable
                // definition.
                if (_basedOnType == BasedOnType.MiniTable && string.IsNullOrEmpty(_basedOn))
                {
                    return _defaultMiniTable;
                }
                return _basedOn;
            }
            set
            {
                // For a MiniTable, BasedOn is read-only: the stored value can only come from
                // serialization or the copy constructor.
                if ((_basedOn == value) || (_basedOnType == BasedOnType.MiniTable))
                {
                    return;
                }
                IsModified = true;
                _basedOn = value;
            }
        }

        [XmlAttribute("tablesInUse")]
        public string TablesInUse
        {
            get
            {
                // TablesInUse is meaningful only for SqlQuery sources; any other type reports
                // empty, even if a value was stored.
                if (_basedOnType != BasedOnType.SqlQuery)
                {
                    return string.Empty;
                }
                return _tablesInUse; 
            }
            set
            {
                if (value == _tablesInUse)
                {
                    return;
                }
                IsModified = true;
                _tablesInUse = value;
            }
        }

        public List<string> GetSqlTablesUsed()
        {
            if (_basedOnType == BasedOnType.SqlQuery)
            {
                // Entries are not trimmed or filtered here, unlike TablesInUseSequence; an empty
                // _tablesInUse gives a list with one empty string.
                return _tablesInUse.Split(',').ToList();
            }
            else
            {  // in case of table or view use the last one in case the name is db.schema.table
               // match in this order : first entity between dots, valid entity without dots
                const string Pattern = @"(?<=\.|\[)\w+(?=\])?|^[^\W.]+$";
                var Matches = Regex.Matches(_basedOn, Pattern);
                if (Matches.Count > 0)
                {
                    return new List<string>() { Matches[Matches.Count-1].Value };
                }
                else
                    return new List<string>();
            }
        }
        public IEnumerable<string> TablesInUseSequence { 
            get
            {
                return (TablesInUse ?? string.Empty).Split(comma, StringSplitOptions.RemoveEmptyEntries)
                    .Select(s => s.Trim())
                    .Where(s => s != string.Empty);
            }
        
        }

        [XmlAttribute("defaultMiniTable")]
        [Category("Common")]
        [DefaultValue("")]
        [Editor("WelraTro.MetaDesignerUI.PropertyEditors.TextPropertyEditor", typeof(UITypeEditor))]
        [Description("The definition of a MiniTable (enumeration). Example: 0=White,1=Red,2=Green,9=Black.")]
        [MetaProperty(Customizable = true, SystemDependent = true)]
        public string DefaultMiniTable
        {
            get
            {
                return _defaultMiniTable;
            }
            set
            {
                if (_defaultMiniTable == value)
                {
                    return;
                }
                IsModified = true;
                _defaultMiniTable = value;
            }
        }

        /// <summary>
        /// TemporaryStorage property
        /// </summary>
        [XmlAttribute("tempStorage")]
        [Description("The type of temporary storage used at runtime to store the dataset corresponding to the dimension.")]
        [DefaultValue(TemporaryStorage.None)]
        [Category("Advanced")]
        public TemporaryStorage TemporaryStorage
        {
            get
            {
                return _temporaryStorage;
            }
            set
            {
                if (value == _temporaryStorage)
                {
                    return;
                }
                IsModified = true;
                _temporaryStorage = value;
            }
        }

        /// <summary>
        /// Tells what the BasedOn property actually contains
        /// </summary>
        [XmlAttribute("basedOnType")]
        [Description("The dimension can be based on a table/view, a query, a MiniTable (enumeration), or a union of several combined dimensions.")]
        [DefaultValue(BasedOnType.SqlTable)]
        [Category("Common")]
        [MetaProperty(Customizable = true, SystemDependent = true)]
        public BasedOnType BasedOnType
        {
            get
            {
                return _basedOnType;
            }
            set
            {
                if (value == _basedOnType)
                {
                    return;
                }
                IsModified = true;
                _basedOnType = value;
            }
        }

        /// <summary>
        /// If this property contains something, it should contain an RQL condition that will be added to every query
        /// referring to this dimension.
        /// </summary>
        [XmlAttribute("autoCondition")]
        [Description("An RQL condition, which is added to every query referring to this dimension.")]
        [Category("Advanced")]
        [DefaultValue("")]
        [Editor("WelraTro.MetaDesignerUI.PropertyEditors.RqlPropertyEditor", typeof(UITypeEditor))]
        [MetaProperty(Customizable = true, SystemDependent = true)]
        public string AutoCondition
        {
            get
            {
                return _autoCondition;
            }
            set
            {
                if (value == _autoCondition)
                {
                    return;
                }
                IsModified = true;
                _autoCondition = value;
            }
        }


        /// <summary>
        /// Autocondition from the autoCondition property will be completly removed when this dimension
        /// is used in a query. Comma separated list of values.
        /// </summary>
        [XmlAttribute("autoConditionRemovalDimension")]
        [Description("Autocondition are completly removed when this dimension are used in a query.")]
        [Category("Advanced")]
        [DefaultValue("")]
        [MetaProperty(Customizable = true, SystemDependent = true)]
        public string AutoConditionRemovalDimension
        {
            get
            {
                return _autoConditionRemovalDimension;
            }
            set
            {
                if (value == _autoConditionRemovalDimension)
                {
                    return;
                }
                IsModified = true;
                _autoConditionRemovalDimension = value;
            }
        }

        public IEnumerable<string> AutoConditionRemovalDimensions
        {
            get
            {
                return (_autoConditionRemovalDimension ?? string.Empty).Split(comma, StringSplitOptions.RemoveEmptyEntries)
                    .Select(s => s.Trim())
                    .Where(s => s != string.Empty);
            }
        }       

        /// <summary>
        /// If this property contains something (i.e. if it is not ""), it should contain an RQL query
        /// representing a "lookup form"
        /// </summary>
        [XmlAttribute("lookupQuery")]
        [Description("An RQL query which, if it is non-empty, is used to retrieve lookup values for this dimension.")]
        [Category("Advanced")]
        [DefaultValue("")]
        [Editor("WelraTro.MetaDesignerUI.PropertyEditors.TextPropertyEditor", typeof(UITypeEditor))]
        [MetaProperty(Customizable = true, SystemDependent = true)]
        public string LookupQuery
        {
            get
            {
                return _lookupQuery;
            }
            set
            {
                if (value == _lookupQuery)
                {
                    return;
                }
                IsModified = true;
                _lookupQuery = value;
            }
        }

        /// <summary>
        /// DimensionType property
        /// </summary>
        [XmlAttribute("dimtype")]
        [Description("Determines the usage of this dimension in queries.")]
        [Category("Common")]
        [DefaultValue(DimensionType.BaseDimension)]
        [MetaProperty(Customizable = true, SystemDependent = true)]
        public DimensionType DimensionType
        {
            get
            {
                return _dimensionType;
            }
            set
            {
                if (_dimensionType == value)
                {
                    return;
                }
                IsModified = true;
                _dimensionType = value;
            }
        }

        /// <summary>
        /// If this variable is true, the object will be deleted from the runtime model if any of the
        /// dimensionattributes of the dimension doesn't exist in the database (occurs only if the value of the
        /// property CheckAgainstDatabase of the metamodel is true).
        /// If the value is false, checking will never be performed, no matter what CheckAgainstDatabase is set to.
        /// </summary>
        [XmlAttribute("check")]
        [Description("If this value and the CheckAgainstDatabase property of MetaModel are 'true', the dimension is checked against the database at runtime. Objects not supported by the database are removed.")]
        [Category("Advanced")]
        [DefaultValue(true)]
        [MetaProperty(Customizable = true, SystemDependent = true)]
        public bool CheckAgainstDataBase
        {
            get
            {
                return _checkAgainstDatabase;
            }
            set
            {
                if (_checkAgainstDatabase == value)
                {
                    return;
                }
                IsModified = true;
                _checkAgainstDatabase = value;
            }
        }

        /// <summary>
        /// This property is used to control whether template dimensions and attribute templates will produced
        /// a dynamic Dimension in runtime. If the property has a value and a DimSegConfig is available with the same name the 
        /// dimension is created, else it is not. Property is ignored for nontemplates.
        /// </summary>
        [XmlAttribute("configName")]
        [Description("Only for templates: If nonblank, must match a DimSegConfig name for the template to be expanded.")]
        [Category("Advanced")]
        [DefaultValue("")]
        public string ConfigName
        {
            get
            {
                return _configName;
            }
            set
            {
                if (_configName == value)
                {
                    return;
                }
                IsModified = true;
                _configName = value;
            }
        }

        /// <summary>
        /// InModuleNames property
        /// </summary>
        [XmlAttribute("inModuleNames")]
        [DefaultValue("")]
        [Browsable(false)]
        public string InModuleNames
        {
            get
            {
                return _inModuleNames;
            }
            set
            {
                if (value == _inModuleNames)
                {
                    return;
                }
                IsModified = true;
                _inModuleNames = value;
                SetInModules();
            }

        }

        /// <summary>
        /// Only for dimensions with DimensionType=MiniTable: refers to the name of a system enumeration.
        /// </summary>
        [XmlAttribute("sysEnum")]
        [Description("Only for MiniTable dimensions: Refers to system enumeration name.")]
        [Category("Advanced")]
        [DefaultValue("")]
        [MetaProperty(Customizable = true, SystemDependent = true)]
        public string SystemEnumeration
        {
            get
            {
                return _systemEnumeration;
            }
            set
            {
                if (_systemEnumeration == value)
                {
                    return;
                }
                IsModified = true;
                _systemEnumeration = value;
            }
        }

        /// <summary>
        /// UseSequenceNumber property
        /// </summary>
        [XmlAttribute("UseSequenceNumber")]
        [Browsable(true)]
        [Category("Advanced")]
        [Description("If this value is 'true', SequenceNumber is used for sorting attributes.")]
        [DefaultValue(true)]
        [MetaProperty(Customizable = true)]
        public bool UseSequenceNumber
        {
            get
            {
                return _useSequenceNumber;
            }
            set
            {
                if (_useSequenceNumber == value)
                {
                    return;
                }
                IsModified = true;
                _useSequenceNumber = value;
            }
        }

        /// <summary>
        /// DisplayNameQuery property
        /// </summary>
        [XmlAttribute("displayNameQuery")]
        [Category("Advanced")]
        [Description("SQL query, retrieves  Field, Label, InUse, FactsetName, DataType for attributes in this dimension/factset.")]
        [DefaultValue("")]
        [Editor("WelraTro.MetaDesignerUI.PropertyEditors.TextPropertyEditor", typeof(UITypeEditor))]
        [MetaProperty(Customizable = true, SystemDependent = true)]
        public string DisplayNameQuery
        {
            get
            {
                return _displayNameQuery;
            }
            set
            {
                if (_displayNameQuery == value)
                {
                    return;
                }
                _displayNameQuery = value;
                IsModified = true;
            }
        }

        /// <summary>
        /// TemplateQuery property
        /// </summary>
        [XmlAttribute("templateQuery")]
        [Category("Advanced")]
        [Description("SQL query, retrieves rows that represents a new dimension. Every column from this query can be used in a string replacer in the template dimension")]
        [DefaultValue("")]
        [Editor("WelraTro.MetaDesignerUI.PropertyEditors.TextPropertyEditor", typeof(UITypeEditor))]
        [MetaProperty(Customizable = true, SystemDependent = true)]
        public string TemplateQuery
        {
            get
            {
                return _templateQuery;
            }
            set
            {
                if (_templateQuery == value)
                {
                    return;
                }
                _templateQuery = value;
                IsModified = true;
            }
        }

        /// <summary>
        /// RowAccess property
        /// </summary>
        [XmlAttribute("rowAccess")]
        [Category("Advanced")]
        [Description("Controls whether rows can be added or removed. Default allows just changes to existing rows.")]
        [DefaultValue(RowAccessType.Change)]
        [MetaProperty(Customizable = true, SystemDependent = true)]
        public RowAccessType RowAccess
        {
            get
            {
                return _rowAccess;
            }
            set
            {
                if (_rowAccess == value)
                {
                    return;
                }
                _rowAccess = value;
                IsModified = true;
            }
        }

        /// <summary>
        /// CreateTable property
        /// </summary>
        [XmlAttribute("createTable")]
        [Description("Controls whether a table should be created for this Dimension. BasedOn must contain \"SOLRODOR\".")]
        [Category("Advanced")]
        [DefaultValue(false)]
        [MetaProperty(Customizable = true, SystemDependent = true)]
        public bool CreateTable
        {
            get
            {
                return _createTable;
            }
            set
            {
                if (value == _createTable)
                {
                    return;
                }
                IsModified = true;
                _createTable = value;
            }
        }

        /// <summary>
        /// PreStorage property
        /// </summary>
        [XmlAttribute("preStorage")]
        [Category("Advanced")]
        [Description("SQL script to be applied before storing records.")]
        [DefaultValue("")]
        [Editor("WelraTro.MetaDesignerUI.PropertyEditors.TextPropertyEditor", typeof(UITypeEditor))]
        [MetaProperty(Customizable = true, SystemDependent = true)]
        public string PreStorage
        {
            get
            {
                return _preStorage;
            }
            set
            {
                if (_preStorage == value)
                {
                    return;
                }
                _preStorage = value;
                IsModified = true;
            }
        }


        /// <summary>
        /// PostStorage property
        /// </summary>
        [XmlAttribute("postStorage")]
        [Category("Advanced")]
        [Description("SQL script to be applied after storing records.")]
        [DefaultValue("")]
        [Editor("WelraTro.MetaDesignerUI.PropertyEditors.TextPropertyEditor", typeof(UITypeEditor))]
        [MetaProperty(Customizable = true, SystemDependent = true)]
        public string PostStorage
        {
            get
            {
                return _postStorage;
            }
            set
            {
                if (_postStorage == value)
                {
                    return;
                }
                _postStorage = value;
                IsModified = true;
            }
        }

        [XmlIgnore]
        [Browsable(false)]
        public override MetaBase Parent
        {
            get
            {
                return Model;
            }
        }

        /// <summary>
        /// ParentCollection property
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public MetaDimensionCollection ParentCollection { get; set; }

        /// <summary>
        /// InModules property
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public MetaModuleList InModules { get; }

        internal MetaModule ParentModule
        {
            get
            {
                // The first module listed in InModules wins. Otherwise the module is taken from
                // the first CombinedDimension that contains this one, which can recurse up through
                // nested combinations.
                if (InModules.Count > 0)
                {
                    return InModules[0];
                }
                MetaDimension dim = ParentDimensions.Find(d => d.ParentModule != null);
                return dim?.ParentModule;
            }
        }

        /// <summary>
        /// DefaultAttribute property
        /// The DefaultAttribute is defined as the attribute with the lowest nonzero LookupDisplay property, or
        /// the primary key if no such attribute exists
        /// </summary>
        [XmlIgnore]
        [Category("Read-Only")]
        public DimensionAttribute DefaultAttribute
        {
            get
            {
                // Picks the attribute with the smallest positive LookupDisplay. The first
                // attribute is the seed; if it has LookupDisplay 0 it is replaced by any attribute
                // with a positive value, otherwise the primary-key fallback below applies. If
                // there are no attributes, the result is null.
                DimensionAttribute defAttr = null;
                foreach (DimensionAttribute attr in DimensionAttributes)
                {
                    if (defAttr == null)
                    {
                        defAttr = attr;    // Always return something
                    }
                    else if ((attr.LookupDisplay > 0) && ((defAttr.LookupDisplay == 0) || (attr.LookupDisplay < defAttr.LookupDisplay)))
                    {
                        defAttr = attr;
                    }
                }

                // When no lookup-display attribute ended up chosen, the first primary key
                // attribute is preferred. If there is no key, the first attribute is kept.
                if ((defAttr != null) && (defAttr.LookupDisplay == 0))
                {
                    foreach (DimensionAttribute attr in DimensionAttributes)
                    {
                        if (attr.IsPrimaryKey())
                        {
                            defAttr = attr;
                            break;  // stop
                        }
                    }
                }
                return defAttr;
            }
        }        

        /// <summary>
        /// DrillDownDimension property
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public MetaDimension DrillDownDimension
        {
            get
            {
                if (_dimensionType != DimensionType.Factset)
                {
                    return null;
                }
                // An unknown or empty drill-down name makes a factset drill down to itself.
                return Model.FindDimension(_drillDownName) ?? this;
            }
        }

        /// <summary>
        /// Index of free dimension that created this instance. Free dimensions are created/defined
        /// by the system during runtime. If the dim. is not a free dim. this property returns -1
        /// </summary>
        [XmlIgnore]
        [Category("Read-Only")]
        [ReadOnly(true)]
        public int FreeDimensionIndex { get; private set; }

        /// <summary>
        /// HasDynamicCheck property
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public override bool HasDynamicCheck
        {
            get
            {
                // True when no runtime database check of the attribute columns is needed: checking
                // is disabled in the model or here, the source is a plain table, or an explicit
                // object list is given.
                return (
                    (!Model.CheckAgainstDataBase) ||
                    (!CheckAgainstDataBase) ||
                    (_basedOnType == BasedOnType.SqlTable) ||
                    (!string.IsNullOrEmpty(_requiredObjectList)));
            }
        }

        /// <summary>
        /// HasLinks property
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public bool HasLinks
        {
            get
            {
                return ((Links.Count + ReverseLinks.Count) > 0);
            }
        }

        /// <summary>
        /// Returns the dimensions that make up a CombinedDimension
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public MetaDimensionList SubDimensions
        {
            get
            {
                if (_basedOnType != BasedOnType.CombinedDimensions)
                {
                    return new MetaDimensionList();
                }
                // The sub-dimensions are resolved from the BasedOn text on every call, so the
                // result reflects the current model and is a fresh list.
                return new MetaDimensionList(Model, _basedOn);
            }
        }

        /// <summary>
        /// Returns the CombinedDimensions that have this dimension as part of them
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public MetaDimensionList ParentDimensions
        {
            get
            {
                MetaDimensionList result = new MetaDimensionList();
                // Scans every dimension and re-resolves its sub-dimensions each time, so the cost
                // grows with the model size squared.
                result.AddRange((from dim in Model.MetaDimensions
                                   where (dim._basedOnType == BasedOnType.CombinedDimensions) &&
                                   (dim.SubDimensions.Contains(this))
                                 select dim));
                return result;
            }
        } 

        /// <summary>
        /// Is this Dimension a Template?
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public bool IsTemplate
        {
            get
            {
                // Template status is derived from which collection holds the dimension, not from a
                // stored flag.
                return ((ParentCollection != null) && (Model.Templates != null) && (ParentCollection == Model.Templates));
            }
        }

        /// <summary>
        /// Is this dimension a free dimension?
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public bool IsFreeDimension
        {
            get
            {
                return _dimensionType == DimensionType.FreeDimension;
            }
        }

        /// <summary>
        /// Check if any attribute in the dimension is stored
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public bool CanStore
        {
            get
            {
                return DimensionAttributes.Any(attr => attr.StorageType != StorageType.None);
            }
        }       
 
        /// <summary>
        /// DimensionAttributes property
        /// </summary>
        [Browsable(false)]
        public DimensionAttributeCollection DimensionAttributes { get; }

        /// <summary>
        /// AttributeTemplates property
        /// </summary>
        [Browsable(false)]
        public DimensionAttributeCollection AttributeTemplates { get; }

        /// <summary>
        /// Parameters property
        /// </summary>
        [Browsable(false)]
        [XmlArrayItem("Parameter")]
        public MetaParameterCollection Parameters { get; }

        /// <summary>
        /// Links property
        /// </summary>
        [Browsable(false)]
        public LinkCollection Links { get; }

        /// <summary>
        /// ReverseLinks property
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public LinkList ReverseLinks { get; }

        /// <summary>
        /// LinkTemplates property
        /// </summary>
        [Browsable(false)]
        public LinkCollection LinkTemplates { get; }

        /// <summary>
        /// HasTemporaryStorage property
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public bool HasTemporaryStorage
        {
            get
            {
                return ((_temporaryStorage != TemporaryStorage.None));
            }
        }

        /// <summary>
        /// VisibleAttributes property
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public IEnumerable<DimensionAttribute> VisibleAttributes
        {
            get
            {
                return (from attr in DimensionAttributes
                          where (attr.Visibility != Visibility.Never)
                          select attr);
            }
        }

        /// <summary>
        /// DisplayType property
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public override DisplayType DisplayType
        {
            get
            {
                if (DimensionType != DimensionType.Factset)
                {
                    if (IsTemplate)
                    {
                        return DisplayType.DimensionTemplate;
                    }
                    if (_basedOnType == BasedOnType.MiniTable)
                    {
                        return DisplayType.MiniTable;
                    }
                    return DisplayType.Dimension;
                }
                else
                {
                    if (IsTemplate)
                    {
                        return DisplayType.FactsetTemplate;
                    }
                    return DisplayType.Factset;
                }
            }
        }

        /// <summary>
        /// MainPrimaryKey property
        /// Find the attribute that makes up the primary key for this Dimension
        /// </summary>
        [XmlIgnore]
        [Category("Read-Only")]
        public DimensionAttribute MainPrimaryKey
        {
            get
            {
                DimensionAttributeList keys = FindPrimaryKeys();
                if (keys.Count == 0)    // Should never happen...
                {
                    return null;
                }
                // Sort order: lower Visibility first, then lower LookupDisplay. For example, a
                // standard key with LookupDisplay 1 comes before an optional key with
                // LookupDisplay 0.
                keys.Sort((att1, att2) =>
                {
                    int result = att1.Visibility - att2.Visibility; // standard before optional
                    if (result == 0)
                    {
                        return (att1.LookupDisplay - att2.LookupDisplay);   // Code before Name
                    }
                    return result;
                }
                );
                return keys[0];
            }
        }

        [XmlIgnore]
        [Browsable(false)]
        public DimensionAttribute StorageIdAttribute
        {
            get
            {
                // An explicit Id storage attribute takes precedence. Otherwise the main primary
                // key is used, which may be null.
                return DimensionAttributes.FirstOrDefault(a => a.StorageType == StorageType.Id) ?? MainPrimaryKey;
            }
        }

        [XmlIgnore]
        [Browsable(false)]
        public DimensionAttribute PeriodIdAttribute
        {
            get
            {
                return DimensionAttributes.PrimaryKey; 
            }
        }

        public bool GetMainPeriodAttributes(out string colPeriodId, out string colPeriodYear, out string colPeriodIndexInYear, out string colPeriodStartDate, out string colPeriodEndDate)
        {
            colPeriodId = null;
            colPeriodYear = null;
            colPeriodIndexInYear = null;
            colPeriodStartDate = null;
            colPeriodEndDate = null;

            if (DimensionType != DimensionType.PeriodDimension)
            { //can not get main period attributes of non period dimension 
                return false;
            }

            DimensionAttribute periodIdAttribute = DimensionAttributes.PrimaryKey;
            colPeriodId = GetPeriodAttributeColumnName(periodIdAttribute);

            // Attributes are classified in LookupDisplay order, and each slot takes only the first
            // match. The first DateTime becomes the start date and the second becomes the end
            // date.
            List<DimensionAttribute> attrs = DimensionAttributes.FindAll(dimAttr => dimAttr.LookupDisplay > 0);
            attrs.Sort((a1, a2) => a1.LookupDisplay.CompareTo(a2.LookupDisplay));

            foreach (DimensionAttribute attr in attrs)
            {
                if (attr.DataType == DataType.DateTime && colPeriodStartDate == null)
                {
                    colPeriodStartDate = GetPeriodAttributeColumnName(attr);
                }
                else if ((attr.Name.Contains("PeriodIn") || attr.Name.Contains("FiscPer") || attr.Name.Contains("Index")) && colPeriodIndexInYear == null)
                {
                    colPeriodIndexInYear = GetPeriodAttributeColumnName(attr);
                }
                else if (attr.Name.Contains("Year") && colPeriodYear == null)
                {
                    colPeriodYear = GetPeriodAttributeColumnName(attr);
                }
                else if (attr.DataType == DataType.DateTime && colPeriodEndDate == null)
                {
                    colPeriodEndDate = GetPeriodAttributeColumnName(attr);
                }
            }
            return true;
        }

        /// <summary>
        /// Gets the StorageIdAttribute, or throws an exception of no such attribute exist
        /// </summary>
        /// <returns>The StorageIdAttribute of this dimension</returns>
        public DimensionAttribute GetSafeStorageId()
        {
            DimensionAttribute storageId = StorageIdAttribute;
            if (storageId == null)
            {
                throw new MetaModelException("Dimension "+Name+" is missing ID attribute for storing");
            }
            return storageId;
        }

        private string GetPeriodAttributeColumnName(DimensionAttribute attr)
        {
            if (TemporaryStorage != TemporaryStorage.None)
            {
                // With temporary storage, columns are addressed as "[Dim.Attr]" rather than by
                // their SQL name.
                return "[" + attr.MetaDimension.Name + "." + attr.Name + "]";
            }
            return attr.SqlName;
        }

        #endregion

        #region Method *************************************************************************************
        /// <summary>
        /// Returns the MetaBase object that this object represents
        /// </summary>
        /// <param name="model">The new MetaModel, in which we should seek</param>
        /// <returns>The MetaBase object that this object represents in model. If such an object does not exist, null</returns>
        public override MetaBase FindMatchingMetaObject(MetaModel model)
        {
            if (!IsTemplate)
            {
                return model.FindDimension(Name);
            }
            else
            {
                return model.FindDimensionTemplate(Name);
            }
        }

        public int CompareTo(MetaDimension dim)
        {
            int result = DimensionType.CompareTo(dim.DimensionType);
            // Sequence numbers are compared only between dimensions of the same type, and only
            // when both dimensions use them. A tie falls back to the base comparison.
            result = result == 0 && UseSequenceNumber && dim.UseSequenceNumber
                        ? CompareSequenceNumber(dim) : result; 
            if (result != 0)
            {
                return result;
            }
            return base.CompareTo(dim);
        }

        /// <summary>
        /// Tells whether this dimension, or any of its attributes, attribute templates, links or property changes,
        /// belongs to the given extension
        /// </summary>
        /// <param name="extensionTag">The extension to look for</param>
        /// <returns>True if the extension is found</returns>
        public override bool ContainsExtension(string extensionTag)
        {
            // A customized dimension without an extension name matches every extension tag.
            if (customization == Customization.Customized && (string.IsNullOrEmpty(ExtensionName) || ExtensionName == extensionTag))
            {
                return true;
            }
            return DimensionAttributes.ContainsExtension(extensionTag) ||
                   AttributeTemplates.ContainsExtension(extensionTag) ||
                   Links.ContainsExtension(extensionTag) ||
                   (PropertyChanges != null && PropertyChanges.ContainsExtension(extensionTag));
        }

        /// <summary>
        /// Action that should be taken when the name of a dimension has been changed
        /// </summary>
        /// <param name="newName">The new name of the object</param>
        protected override void ChangeName(string newName)
        {
            string realNewName = newName;

            // A dimension that has never been named, or is not in a collection, is renamed
            // directly. Otherwise the collection may adjust the requested name, and the adjusted
            // name is used.
            if ((ParentCollection != null) && !string.IsNullOrEmpty(name))
            {
                realNewName = ParentCollection.ChangeName(this, newName);
            }

            base.ChangeName(realNewName);
            IsModified = true;
        }

        private static readonly char[] comma = new char[] { ',' };

        /// <summary>
        /// Returns the attributes of this Dimension that are of the given type
        /// </summary>
        /// <param name="attrType">The type of attribute that we want</param>
        /// <returns>A list of all attributes of the requested type</returns>
        public DimensionAttributeList GetAttributes(DimensionAttributeType attrType)
        {
            DimensionAttributeList result = new DimensionAttributeList();
            result.AddRange(from attr in DimensionAttributes
                            where (attr.AttributeType == attrType)
                          select attr);
            return result;
        }

        /// <summary>
        /// Returns all attributes of this Dimension
        /// </summary>
        /// <returns>All attributes of this dimension</returns>
        public DimensionAttributeList GetAttributes()
        {
            DimensionAttributeList result = new DimensionAttributeList();
            result.AddRange(DimensionAttributes);
            return result;
        }

        /// <summary>
        /// Detaches all attributes and links from this dimension
        /// </summary>
        internal void Clear()
        {
            foreach (DimensionAttribute attr in DimensionAttributes)
            {
                attr.MetaDimension = null;
            }

            foreach (Link link in Links)
            {
                // Links are detached from the other ends only. This dimension's own collections
                // are cleared after the loops, so the collections are not modified while they are
                // enumerated.
                if (link.FromDimension != null && link.FromDimension != this)
                {
                    link.FromDimension.Links.Remove(link);
                }
                if (link.ToDimension != null && link.ToDimension != this)
                {
                    link.ToDimension.ReverseLinks.Remove(link);
                }
                link.FromDimension = null;
                link.ToDimension = null;
            }

            DimensionAttributes.Clear();
            Links.Clear();
            IsModified = true;
        }

        /// <summary>
        /// Tells the links and reverse links of this dimension that a dimension name has changed
        /// </summary>
        /// <param name="oldName">The old name of the dimension</param>
        /// <param name="newName">The new name of the dimension</param>
        public void NameHasChanged(string oldName, string newName)
        {
            Links.ForEach(lnk => lnk.DimensionNameHasChanged(oldName, newName));
            ReverseLinks.ForEach(lnk => lnk.DimensionNameHasChanged(oldName, newName));
        }

        public void CreateCombinedDimensionAttributes()
        {
            MetaDimensionList subDims = SubDimensions;
            if (subDims.Count == 0)
            {
                return;
            }
            foreach (DimensionAttribute subAttr in subDims[0].DimensionAttributes)
            {
                if (!DimensionAttributes.Contains(subAttr.Name) && subDims.TrueForAll(d => d.DimensionAttributes.Contains(subAttr.Name)))
                {
                    DimensionAttributes.Add(new DimensionAttribute(subAttr) { MetaDimension = this, Model = Model, ParentCollection = DimensionAttributes });
                }
            }
        }

        /// <summary>
        /// Creates the links of a CombinedDimension from the links that all of its sub dimensions have in common
        /// </summary>
        public void CreateCombinedDimensionLinks()
        {
            // Existing links are always discarded; the links are rebuilt from scratch. With no
            // sub-dimensions the result is empty.
            Links.Clear();
            LinkTemplates.Clear();
            MetaDimensionList subDims = SubDimensions;
            if (subDims.Count == 0)
            {
                return;
            }

            // Only links of the first sub-dimension are candidates. A link is kept when every
            // other sub-dimension has a link of the same name.
            MetaDimension firstDim = subDims[0];
            foreach (Link subLink in firstDim.Links)
            {
                bool inAllSubDims = true;
                for (int i = 1; i < subDims.Count; i++)
                {
                    if (!subDims[i].Links.Contains(subLink.Name))
                    {
                        inAllSubDims = false;
                        break;
                    }
                }

                if (inAllSubDims)
                {
                    Link link = new Link
                    {
                        ParentCollection = Links,
                        Model = Model,
                        FromDimension = this,
                        FromName = Name,
                        ToName = subLink.ToName
                    };
                    link.ToDimension = Model.FindDimension(link.ToName);
                    link.Description = subLink.Description;
                    link.IsDefaultLink = subLink.IsDefaultLink;
                    link.LinkType = subLink.LinkType;
                    link.SequenceNumber = subLink.SequenceNumber;
                    link.ToAttributeNames = subLink.ToAttributeNames;
                    link.FromAttributeNames = subLink.FromAttributeNames;
                    link.DefaultDisplayName = subLink.DefaultDisplayName;
                    if (!string.IsNullOrEmpty(link.FromAttributeNames) && !string.IsNullOrEmpty(link.ToAttributeNames))
                    {
                        link.FromAttributes = new DimensionAttributeList(this, link.FromAttributeNames);
                        link.ToAttributes = new DimensionAttributeList(link.ToDimension, link.ToAttributeNames);
                    }
                    // A plain text replace of the sub-dimension name, unlike the bracket-aware
                    // replacement used for the templates.
                    link.Formula = subLink.Formula.Replace(subLink.FromDimension.Name, name);

                    // When the target is itself part of a combined dimension, the link is
                    // redirected to the first such parent. The formula and link name follow.
                    MetaDimensionList parentDims = link.ToDimension.ParentDimensions;
                    if (parentDims.Count > 0)
                    {
                        link.ToDimension = parentDims[0];
                        link.ToName = link.ToDimension.name;
                        link.Formula = link.Formula.Replace(subLink.ToDimension.Name, link.ToName);
                    }
                    // The reverse link is registered on the final target, after any redirect. A
                    // target that cannot be found would throw here.
                    link.ToDimension.ReverseLinks.Add(link);
                    link.Name = link.ToName;
                    Links.Add(link);
                }
            }

            foreach (Link subTemplate in firstDim.LinkTemplates)
            {
                bool inAllSubDims = true;
                for (int i = 1; i < subDims.Count; i++)
                {
                    if (!subDims[i].LinkTemplates.Contains(subTemplate.Name))
                    {
                        inAllSubDims = false;
                        break;
                    }
                }

                if (inAllSubDims)
                {
                    Link template = new Link { Name = subTemplate.Name, Model = Model };
                    LinkTemplates.Add(template);
                    template.ParentCollection = LinkTemplates;
                    template.FromDimension = this;
                    template.FromName = Name;
                    template.ToName = subTemplate.ToName;
                    template.Description = subTemplate.Description;
                    template.IsDefaultLink = subTemplate.IsDefaultLink;
                    template.LinkType = subTemplate.LinkType;
                    template.SequenceNumber = subTemplate.SequenceNumber;
                    template.ToAttributeNames = subTemplate.ToAttributeNames;
                    template.FromAttributeNames = subTemplate.FromAttributeNames;
                    template.Formula = ReplaceDimensionName(subTemplate.Formula, subTemplate.FromDimension.Name, name);
                    // Term replacement runs after the name swap, so it sees the new dimension
                    // name.
                    template.Formula = template.Model.ReplaceTerms(template.Formula);
                }
            }
        }

        /// <summary>
        /// Creates default links from this CombinedDimension to the other CombinedDimensions,
        /// based on the default links between their sub dimensions
        /// </summary>
        public void CreateLinksToOtherCombinedDimensions()
        {
            foreach (MetaDimension otherDim in Model.MetaDimensions)
            {
                // Only combined dimensions without an existing default link get one. The first
                // default link found between any pair of their sub-dimensions is used.
                if (otherDim != this && otherDim.BasedOnType == BasedOnType.CombinedDimensions && FindDefaultLink(otherDim) == null)
                {
                    Link subLink = null;
                    foreach (MetaDimension subDim in SubDimensions)
                    {
                        foreach (MetaDimension otherSubDim in otherDim.SubDimensions)
                        {
                            Link defaultLink = subDim.FindDefaultLink(otherSubDim);
                            if (defaultLink != null)
                            {
                                subLink = defaultLink;
                                break;
                            }
                        }

                        if (subLink != null)
                        {
                            // The sub-link's from end is mapped onto this dimension and its to
                            // end onto the other one.
                            string formula = ReplaceDimensionName(subLink.Formula, subLink.FromDimension.Name, name);
                            formula = ReplaceDimensionName(formula, subLink.ToDimension.Name, otherDim.name);
                            Link link = new Link
                            {
                                LinkType = subLink.LinkType,
                                Model = Model,
                                FromDimension = this,
                                FromName = Name,
                                ToName = otherDim.Name,
                                ToDimension = otherDim,
                                Name = otherDim.Name,
                                ParentCollection = Links,
                                IsDefaultLink = true,
                                Formula = formula
                            };
                            link.Formula = link.Model.ReplaceTerms(link.Formula);
                            Links.Add(link);
                            break;
                        }
                    }
                }
            }
        }

        private static string ReplaceDimensionName(string formula, string oldValue, string newValue)
        {
            // With brackets in the formula, only exact "[name]" occurrences are replaced, so the
            // name is not changed inside longer identifiers. Without brackets, every textual
            // occurrence is replaced.
            if (!formula.Contains('['))
            {
                return formula.Replace(oldValue, newValue);
            }
            return formula.Replace("[" + oldValue + "]", "[" + newValue + "]");
        }

        /// <summary>
        /// Removes the object from its parent collection, possibly adding it
        /// to a list of removed objects
        /// </summary>
        /// <param name="removedObjects">An MetaBaseList in which we should put the removed object
        /// (if not null)</param>
        public override void Remove(MetaBaseList removedObjects)
        {
            // All these loops run backwards because each Remove call takes the item out of the
            // collection being walked.
            for (int i = InModules.Count - 1; i >= 0; i--)
            {
                MetaModule module = InModules[i];
                module.MetaDimensions.Remove(this);
                InModules.Remove(module);
            }

            for (int i = DimensionAttributes.Count - 1; i >= 0; i--)
            {
                DimensionAttributes[i].Remove(removedObjects);
            }

            for (int i = Links.Count - 1; i >= 0; i--)
            {
                Link link = Links[i];
                // The target's reverse entry is removed first, so the link does not stay reachable
                // from the other dimension.
                link.ToDimension?.ReverseLinks.Remove(link);
                link.Remove(removedObjects);
            }

            for (int i = ReverseLinks.Count - 1; i >= 0; i--)
            {
                ReverseLinks[i].Remove(removedObjects);
            }

            for (int i = AttributeTemplates.Count - 1; i >= 0; i--)
            {
                AttributeTemplates[i].Remove(removedObjects);
            }

            for (int i = LinkTemplates.Count - 1; i >= 0; i--)
            {
                LinkTemplates[i].Remove(removedObjects);
            }

            RemovePropertyChanges(removedObjects);
            // ParentCollection must be set here; a detached dimension throws.
            ParentCollection.Remove(this);
            RemoveTerm();
           

            if (removedObjects != null)
            {
                removedObjects.Add(this);
            }
            IsModified = true;
        }

        public override void RemoveTerm()
        {
            base.RemoveTerm();
            if (BasedOnType != BasedOnType.MiniTable || Model.TermDictionaries == null)
            {
                return;
            }

            foreach (TermDictionary td in Model.TermDictionaries)
            {
                var keysToDelete = new List<string>();

                foreach (var key in td.Dictionary.Keys)
                {
                    // MiniTable terms are keyed by a long-name prefix and a ".MT" suffix. The keys
                    // are collected first, because the dictionary cannot change during
                    // enumeration.
                    if (key.EndsWith(".MT") && key.StartsWith(LongName))
                    {
                        keysToDelete.Add(key);
                    }
                }

                foreach (var ktd in keysToDelete)
                {
                    td.Dictionary.Remove(ktd);
                }
            }           
        }

        /// <summary>
        /// Removes this dimension from a module
        /// </summary>
        /// <param name="mod">The module containing this dimension</param>
        public void RemoveInModule(MetaModule mod)
        {
            InModules.Remove(mod);
            IsModified = true;
        }

        /// <summary>
        /// Sets all children to valid state
        /// </summary>
        public override void SetValid()
        {
            base.SetValid();
            foreach (DimensionAttribute attr in DimensionAttributes)
            {
                attr.SetValid();
            }

            foreach (DimensionAttribute attr in AttributeTemplates)
            {
                attr.SetValid();
            }

            foreach (Link link in Links)
            {
                link.SetValid();
            }
            foreach (Link templ in LinkTemplates)
            {
                templ.SetValid();
            }
        }

        /// <summary>
        /// Makes sure that this Dimension is known to the modules that it is supposed to be part of
        /// </summary>
        private void SetInModules()
        {
            // Membership is rebuilt from the name list each time. Unknown module names are
            // skipped, and a missing Model leaves the list empty.
            InModules.Clear();

            if ((Model == null) || (string.IsNullOrEmpty(_inModuleNames)))
            {
                return;
            }

            foreach (string modName in _inModuleNames.Split(','))
            {
                MetaModule module = Model.FindMetaModule(modName);

                if (module != null)
                {
                    if (IsTemplate)
                    {
                        Model.AssociateOneTemplateWithModule(module, this, true);
                    }
                    else
                    {
                        Model.AssociateOneDimensionWithModule(module, this, true);
                    }
                }
            }
        }

        public IDictionary<TreeType, DimensionAttribute> GetTreeTypeMapping(bool forceAll = false)
        {
            if (DimensionType != DimensionType.TreeDimension)
            {
                throw new InvalidOperationException("Dimension '" + Name + "' is not a Tree Dimension.");
            }

            // Every TreeType except None must occur exactly once; more than one occurrence throws
            // from SingleOrDefault. A missing attribute throws, except for Percentage, which may
            // be absent.
            var result = Enum.GetValues(typeof(TreeType))
                .Cast<TreeType>()
                .Where(type => type != TreeType.None)
                .Select(type =>
                        {
                            var capturedType = type;
                            var attribute = DimensionAttributes
                                .SingleOrDefault(i => i.TreeType == type);


                            if (attribute == null)
                            {
                                if (type != TreeType.Percentage)
                                {
                                    throw new MetaModelException(
                                        string.Format("Tree dimension '{0}' does not contain required TreeType attribute '{1}'", Name, type)
                                        );
                                }
                                attribute = null;
                            }
                            return new { type = capturedType, attr = attribute };
                        }
                ).ToDictionary(o => o.type, o => o.attr);

            // Without forceAll, an absent Percentage entry is dropped; with forceAll, it stays
            // with a null value.
            if (!forceAll)
            {
                result.RemoveAll(i => i.Value == null);
            }
            return result;
        }

        /// <summary>
        /// These are the tokens passed as the filter list to ReplaceFilteredTokens for PostStorage
        /// and BasedOn.
        /// </summary>
        public static readonly string[] ReservedTokens = new[] { "{Index}", "{Id}", "{Name}", "{LookupTable}", "{DataSource.Company}", "{DataSource.Database}", "{DataSource.Schema}", "{Code}", "{TenantProfileId}" };

        internal void Replace(IStringReplacer replacer)
        {            
            DefaultDisplayName = replacer.Replace(DefaultDisplayName);
            Description = replacer.Replace(Description);
            LookupQuery = replacer.Replace(LookupQuery);
            AutoCondition = replacer.Replace(AutoCondition);
            AutoConditionRemovalDimension = replacer.Replace(AutoConditionRemovalDimension);
            RequiredObjects = replacer.Replace(RequiredObjects);
            DefaultMiniTable = replacer.Replace(DefaultMiniTable);                      
            DisplayNameQuery = replacer.Replace(DisplayNameQuery);
            // PostStorage and BasedOn go through the filtered replacement, which passes
            // ReservedTokens as the tokens to filter, while the other text properties are replaced
            // in full.
            PostStorage = StringReplacerExtensions.ReplaceFilteredTokens(replacer, PostStorage, ReservedTokens);
            // The BasedOn setter ignores values while BasedOnType is MiniTable, so for MiniTable
            // dimensions this assignment has no effect.
            BasedOn = StringReplacerExtensions.ReplaceFilteredTokens(replacer, BasedOn, ReservedTokens);
        }

        /// <summary>
        /// Find out which links in a dimension refer to a specific dimension (synonym)
        /// </summary>
        /// <param name="targetDim">The target dimension that the links referes to</param>
        /// <returns>A list of links that reference the dimension.</returns>
        public LinkList FindAllLinks(MetaDimension targetDim)
        {
            LinkList result = new LinkList();
            result.AddRange(from lnk in Links
                                    where lnk.ToDimension == targetDim
                                    select lnk);
            return result;
        }

        /// <summary>
        /// Find out which link is the default link of this dimension
        /// to the target dimension. The default link is the link that has
        /// IsDefaultLink = true and refers to the same dimension
        /// </summary>
        /// <param name="targetDim">The dimension that the link refers to</param>
        /// <returns>The link to targetDim, or null if no default link exist</returns>
        public Link FindDefaultLink(MetaDimension targetDim)
        {
            return Links.FirstOrDefault(lnk => lnk.IsDefaultLink && lnk.ToDimension == targetDim);
        }

        /// <summary>
        /// Finds a link in the links property
        /// </summary>
        /// <param name="name">The name of the link</param>
        /// <returns>The link, or null if it does not exist</returns>
        public Link FindLink(string name)
        {
            if (!Links.Contains(name))
            {
                return null;
            }
            return Links[name];
        }

        /// <summary>
        /// Finds the link that has the given attribute among its from-attributes
        /// </summary>
        /// <param name="attr">The attribute to look for</param>
        /// <returns>The link, or null if it does not exist</returns>
        public Link FindLink(DimensionAttribute attr)
        {
            return Links.FirstOrDefault(link => link.FromAttributes != null && link.FromAttributes.Contains(attr));
        }

        /// <summary>
        /// Finds a link template in the links property
        /// </summary>
        /// <param name="name">The name of the link</param>
        /// <returns>The link, or null if it does not exist</returns>
        public Link FindLinkTemplate(string name)
        {
            if (!LinkTemplates.Contains(name))
            {
                return null;
            }
            return LinkTemplates[name];
        }

        /// <summary>
        /// Tells if this dimension is directly linked to another dimension
        /// </summary>
        /// <param name="targetDimName">The name of the target dimension</param>
        public bool IsDirectlyLinkedTo(string targetDimName)
        {
            return Links.Any(lnk => ((lnk.ToDimension != null) && (lnk.ToDimension.Name == targetDimName)));
        }

        /// <summary>
        /// Finds the DimensionAttributes that makes up the primary key for this dimension
        /// </summary>
        /// <returns>List of dimensionatributes, or an empty list if no keys are found</returns>
        public DimensionAttributeList FindPrimaryKeys()
        {
            return FindPrimaryKeys(DimensionAttributes);
        }

        public DimensionAttributeList FindPrimaryKeys(ICollection<DimensionAttribute> attrs)
        {
            var result = new DimensionAttributeList();
            result.AddRange(from attr in attrs 
                            where attr.IsPrimaryKey()
                            select attr);
            return result;
        }

        /// <summary>
        /// Retrieves the formulas of the SqlColumn attributes
        /// </summary>
        /// <returns>The trimmed column formulas</returns>
        public List<string> FindSqlColumns()
        {
            return DimensionAttributes.Where(attr => attr.FormulaType == FormulaType.SqlColumn).Select(attr => attr.Formula.Trim()).ToList();
        }
        
        /// <summary>
        /// Find the attributes that should be displayed in a lookup form
        /// </summary>
        public IEnumerable<DimensionAttribute> FindLookupAttributes()
        {
            return (from attr in DimensionAttributes
                    where attr.LookupDisplay > 0
                    orderby attr.LookupDisplay
                    select attr);
        }

        /// <summary>
        /// Gets the link from this dimension to an PeriodDimension
        /// </summary>
        /// <returns>The link, or null if no such direct link exist</returns>
        public Link GetDirectPeriodLink()
        {
            // Only a default link to the model's own period dimension counts, and it must have
            // resolved from-attributes.
            return Links.Find(l => l.ToDimension != null && l.FromDimension != null && l.FromAttributes != null && l.ToDimension == Model.PeriodDimension && l.IsDefaultLink);
        }

        /// <summary>
        /// Gets the link from a linked dimension to an PeriodDimension
        /// </summary>
        /// <returns>The direct link to the dimension, followed by the link to the period dimension, or an empty list of no such pair of links exist</returns>
        public LinkList GetIndirectPeriodLinks()
        {
            LinkList result = new LinkList();
            foreach (Link link in Links)
            {
                // Gives the first linked dimension that has a direct period link, as a pair: hop
                // link, then period link.
                Link pLink = link.ToDimension?.GetDirectPeriodLink();
                if (pLink != null)
                {
                    result.Add(link);
                    result.Add(pLink);
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Gets the attributes of a linking to a period dimension based on the first valid link
        /// </summary>
        /// <param name="dateKey">The hidden date key of the period dimension</param>
        /// <param name="periodIdKey">The non-hidden period id key (not-null only if dateKey is null)</param>
        /// <param name="yearKey">The year part of it</param>
        /// <param name="periodInYearKey">Thge index part of it</param>
        /// <param name="validator">The link validator used</param>
        /// <returns>True if the keys was found, else false </returns>
        public bool GetPeriodFunctionKeys(ILinkChecker validator,out DimensionAttribute dateKey, out DimensionAttribute periodIdKey, out DimensionAttribute yearKey, out DimensionAttribute periodInYearKey)
        {
            dateKey = null;
            periodIdKey = null;
            yearKey = null;
            periodInYearKey = null;
            Link link = GetPeriodLink();
            if (link == null)
            {
                return false;
            }
            // A single-attribute link is either a date key, when its type is DateTime or its name
            // is TransDate, or a period id key. Either way, the result is true.
            if (link.FromAttributes.Count == 1)
            {
                if (link.FromAttributes[0].DataType == DataType.DateTime || link.FromAttributes[0].Name.Equals("TransDate",StringComparison.OrdinalIgnoreCase))
                {
                    dateKey = link.FromAttributes[0];
                }
                else
                {
                    periodIdKey = link.FromAttributes[0];
                }
                return true;
            }
            // For multi-attribute links, a DateTime attribute wins. Otherwise year and index are
            // taken from the equality conditions, and both must be found.
            dateKey = link.FromAttributes.Find(a => a.DataType == DataType.DateTime);
            if (dateKey != null)
            {
                return true;
            }
            var conditions = validator.AnalyzeLink(link,false);
            foreach (LinkCondition condition in conditions)
            {
                if (condition.ComparisonOperator == ComparisonOperator.Equal &&
                    condition.Attribute1 != null && condition.Attribute2 != null)
                {
                    string name = condition.Attribute2.Name;
                    // Attribute2 is the period-side name used for classification; Attribute1 is
                    // this dimension's attribute.
                    if (name.Contains("PeriodIn") || name.Contains("FiscPer") || name.Contains("Index"))
                    {
                        periodInYearKey = condition.Attribute1;
                    }
                    else if (name.Contains("Year") && !name.Contains("PeriodIn") && !name.Contains("FiscPer"))
                    {
                        yearKey = condition.Attribute1;
                    }
                }
            }
            return yearKey != null && periodInYearKey != null;
        }

        /// <summary>
        /// Gets the link from this dimension to an PeriodDimension that is set to be default link
        /// </summary>
        /// <returns>The link, or null if no such direct link exist</returns>
        public Link GetPeriodLink()
        {
            return Links.Find(l => l.ToDimension != null && l.FromDimension != null 
                                   && l.FromAttributes != null
                                   && l.ToDimension.DimensionType == DimensionType.PeriodDimension
                                   && l.IsDefaultLink);
        }       

        internal void Fixup(MetaModel calsarix, MetaDimensionCollection coll)
        {
            Model = calsarix;
            ParentCollection = coll;

            foreach (DimensionAttribute attr in DimensionAttributes)
            {
                attr.MetaDimension = this;
                attr.Model = calsarix;
                attr.ParentCollection = DimensionAttributes;

                if (attr.PropertyChanges != null)
                {
                    // An empty PropertyChanges list is normalized to null, so later null checks
                    // mean "no changes".
                    if (attr.PropertyChanges.Count == 0)
                    {
                        attr.PropertyChanges = null;
                    }
                    else
                    {
                        attr.PropertyChanges.ForEach(pchg => pchg.Fixup(Model, attr));
                    }
                }
            }

            foreach (MetaParameter p in Parameters)
            {
                p.MetaDimension = this;
                p.Model = calsarix;
            }

            if (PropertyChanges != null)
            {
                if (PropertyChanges.Count == 0)
                {
                    PropertyChanges = null;
                }
                else
                {
                    PropertyChanges.ForEach(pchg => pchg.Fixup(Model, this));
                }
            }

            foreach (DimensionAttribute attr in AttributeTemplates)
            {
                attr.MetaDimension = this;
                attr.Model = calsarix;
                attr.ParentCollection = AttributeTemplates;

                if (attr.PropertyChanges != null)
                {
                    if (attr.PropertyChanges.Count == 0)
                    {
                        attr.PropertyChanges = null;
                    }
                    else
                    {
                        attr.PropertyChanges.ForEach(pchg => pchg.Fixup(Model, attr));
                    }
                }
            }

            foreach (Link link in Links)
            {
                link.Fixup(this);
            }

            foreach (Link link in LinkTemplates)
            {
                link.Model = calsarix;
                link.FromDimension = this;
                // Template links never resolve a target at fixup; ToDimension stays null.
                link.ToDimension = null;
                link.ParentCollection = LinkTemplates;

                if (link.PropertyChanges != null)
                {
                    if (link.PropertyChanges.Count == 0)
                    {
                        link.PropertyChanges = null;
                    }
                    else
                    {
                        link.PropertyChanges.ForEach(pchg => pchg.Fixup(Model, link));
                    }
                }
            }

            // Runs last, when Model and ParentCollection are set, so IsTemplate and the module
            // lookups work.
            SetInModules();
        }

        public bool IsPrimaryKey(string name)
        {
            return DimensionAttributes.Contains(name) && DimensionAttributes[name].AttributeType == DimensionAttributeType.PrimaryKey;
        }

        public bool DefineSqlColumnAttributes(string[] columnNames, out DimensionAttributeList added)
        {
            return DefineSqlColumnAttributes(columnNames, true, out added);
        }
        /// <summary>
        /// Defines sql column attributes based on column names aquired from an sql query.
        /// </summary>
        /// <param name="columnNames">A list of all columnnames retrieved from an sql query.</param>
        /// <param name="doNotRemove">If false, any attribute in the dimension, that no longer exist in  the sql query will be removed. It should therefore
        /// only be used then you are generating completely new attributes in the dimension!</param>
        /// <param name="added">Atributes added</param>
        /// <returns>True if the dimension has been altered, false if it was not altered.</returns>
        public bool DefineSqlColumnAttributes(string[] columnNames, bool doNotRemove, out DimensionAttributeList added)
        {
            added = new DimensionAttributeList();
            //First check if everything is as expected.
            var tempColumns = new List<string>(columnNames);
            DimensionAttributeList removeList = new DimensionAttributeList();
            foreach (DimensionAttribute attr in DimensionAttributes)
            {//Check to see if an attribute has been added to, removed from, or stayed the same in the sql query.
                string attrName = attr.Name;
                if (attr.FormulaType == FormulaType.SqlColumn)
                {
                    // Matched SqlColumn attributes are taken off the pending list. What remains
                    // becomes new attributes.
                    if (tempColumns.Contains(attrName))
                    {
                        tempColumns.Remove(attrName);
                    }
                    else if (!doNotRemove)
                    {
                        removeList.Add(attr);
                    }
                }
                //remove attribute names that may not be a parameter to a SqlColumnAtrribute. Loop anyway to make
                //sure doNotRemove wont mess up parameters.
                else if (!doNotRemove)
                {//The colmun exist in the dimension.
                    // When removal is allowed, non-SQL attributes such as parameters also claim
                    // their column name, so no SqlColumn attribute is created for it.
                    tempColumns.Remove(attrName);
                }
            }
            if (!doNotRemove)
            {
                foreach (DimensionAttribute attr in removeList)
                {//Remove attributes from the dimension, which no longer exist in the sql.
                    attr.ParentCollection.Remove(attr);
                }
            }
            
            foreach (string columnName in tempColumns)
            {//Add parameters from the sqlquery that does not exist in the dimension.
                // With doNotRemove, a column that matches a non-SQL attribute is skipped here, but
                // it still counts toward the returned change flag.
                if (!DimensionAttributes.Contains(columnName))
                {
                    DimensionAttribute attr = Model.CreateAttribute(this, columnName, null);
                    // CreateAttribute may return null; such columns are silently not added.
                    if (attr != null)
                    {
                        attr.Formula = columnName;
                        attr.FormulaType = FormulaType.SqlColumn;
                        added.Add(attr);
                    }
                }
            }
            // True when attributes were removed or unmatched columns remained, even if none of
            // them could be created.
            return removeList.Count > 0 || tempColumns.Count > 0;
        }

        /// <summary>
        /// Applies property changes specified in the dimension or in a attribute or link child of a dimension
        /// </summary>
        /// <param name="remove">If true, the dimension will be removed from the parent collection, if  some changes are not applied properly. If false, just the
        /// changes that couldnt be applied will be removed.</param>
        /// <param name="customizedOnly"> True if all non system dependent properties in the meta model should be used, ignoring property changes.</param>
        public override void ApplyPropertyChanges(bool remove, bool customizedOnly)
        {
            base.ApplyPropertyChanges(remove, customizedOnly);
            DimensionAttributes.ForEach(attr => attr.ApplyPropertyChanges(remove, customizedOnly));
            AttributeTemplates.ForEach(templ => templ.ApplyPropertyChanges(remove, customizedOnly));
            Links.ForEach(link => link.ApplyPropertyChanges(remove, customizedOnly));
            LinkTemplates.ForEach(ltempl => ltempl.ApplyPropertyChanges(remove, customizedOnly));
        }

        public override MetaBase FindTemplateUsed(MetaModel model)
        {
            return model.FindDimensionTemplate(TemplateUsed);
        }

        /// <summary>
        /// Expands a dimension template to a new dimension.
        /// Doesn't check IsTemplate property.
        /// </summary>
        /// <param name="parentColl">Defines where the dimension should be placed after expansion</param>
        /// <param name="localReplacer">Defines the values used to modifie the dimension expansion</param>
        /// <param name="fdInfo">Defines the references to where the dimension that is expanded, are used</param>
        /// <param name="ignoreAutoConditions">True if all autoconditions that has a default value defined as "*" should disregard it's default value.
        /// This is limited to the autocondition values holding: '{DataSource.Company}'.</param>
        /// <returns>The expanded dimension object.</returns>
        internal MetaDimension Expand(MetaDimensionCollection parentColl, IStringReplacer localReplacer, FreeDimensionInfo fdInfo, bool ignoreAutoConditions)
        {
            // The copy constructor starts with empty attribute, link and template collections.
            // Those are filled below only from the template's LinkTemplates and
            // AttributeTemplates, never from its concrete attributes or links.
            MetaDimension dim = new MetaDimension(this);

            if (ignoreAutoConditions)
            {
                // Only the exact quoted token '{DataSource.Company}' becomes "*". This runs before
                // Replace, so the replacer never substitutes a company there.
                dim.AutoCondition = dim.AutoCondition.Replace("'{DataSource.Company}'", "*");
            }
            dim.Name = localReplacer.Replace(Name);
            dim.GenericName = GenericName;
            dim.DisplayNameQuery = DisplayNameQuery;
            dim.Replace(localReplacer);
            dim.FreeDimensionIndex = fdInfo.Index;
            dim.TemplateUsed = LongName;
            // An earlier expansion with the same replaced name is dropped first, so re-expanding a
            // template replaces the dimension instead of adding a duplicate.
            if (parentColl.Contains(dim.Name))
            {
                parentColl.Remove(dim.Name);
            }
            parentColl.Add(dim);
            // A negative template sequence number places each expanded dimension by its
            // free-dimension index. For example, -10 with index 3 gives 10 - 1 + 3 = 12; zero or a
            // positive value is copied unchanged.
            dim.SequenceNumber = (sequenceNumber < 0) ? -sequenceNumber - 1 + fdInfo.Index : sequenceNumber;
            // ParentCollection and Model are set only after the name, GenericName and Replace
            // steps. While those setters run, ParentCollection is still null, so no
            // collection-level rename or generic-name change is triggered for the new copy.
            dim.ParentCollection = parentColl;
            dim.Model = Model;
            // Set after Model so that the InModuleNames setter's SetInModules can resolve the
            // module names. It does nothing when the replaced value equals the copied value.
            dim.InModuleNames = localReplacer.Replace(InModuleNames);
            if (PropertyChanges != null)
            {
                foreach (PropertyChange pch in PropertyChanges)
                {
                    pch.Apply(dim,localReplacer);
                }
            }

            foreach (Link templ in LinkTemplates)
            {
                dim.LinkTemplates.Add(new Link(templ)
                {
                    Model = dim.Model,
                    FromDimension = dim,
                    ToDimension = null,
                    Formula = templ.Formula.Replace("[]", "[" + dim.Name + "]"),
                    ParentCollection = dim.LinkTemplates
                });
            }

            foreach (DimensionAttribute templateAttr in AttributeTemplates)
            {
                dim.AttributeTemplates.Add(new DimensionAttribute(templateAttr)
                {
                    MetaDimension = dim,
                    Model = dim.Model,
                    ParentCollection = dim.AttributeTemplates,
                    RequiredObjects = templateAttr.RequiredObjects?.Replace("{inModuleNames}", dim.InModuleNames)
                });
            }

            return dim;
        }

        public static void ParseBasedOn(MetaDimension dim, IStringReplacer replacer, ref string database, ref string schema, ref string table)
        {
            table = string.Empty;
            // The model's default schema, without brackets, applies unless BasedOn names one.
            // database is changed only for three-part names.
            schema = StringUtils.RemoveBrackets(dim.Model.DefaultSchema);
            switch (dim._basedOnType)
            {
                case BasedOnType.SqlTable:
                    string[] splitBasedOn = StringUtils.SplitDotList(replacer != null ? replacer.Replace(dim.BasedOn) : dim.BasedOn);
                    // Only SqlTable sources are parsed. One, two or three dot parts map to table,
                    // schema.table or db.schema.table. Any other count leaves the table empty.
                    switch (splitBasedOn.GetLength(0))
                    {
                        case 2:
                            schema = splitBasedOn[0];
                            table = splitBasedOn[1];
                            break;
                        case 3:
                            database = splitBasedOn[0];
                            schema = splitBasedOn[1];
                            table = splitBasedOn[2];
                            break;
                        case 1:
                            table = splitBasedOn[0];
                            break;
                    }
                    break;
            }
        }

        #endregion
    }
}
