/*
 * Holds a whole metadata model as one XML-serialized object graph: root modules, dimensions,
 * dimension templates, function definitions, term dictionaries and model extension entries, plus
 * schema helpers that fill attributes from a live database. Almost every setter and every Create
 * method goes through IsModified, which bumps a counter, stamps the time, drops the cached XML
 * text used by Clone and clears the connectivity cache. After loading or cloning, Fixup has to run
 * before other work: it rebuilds the XmlIgnore module list, links children back to the model and
 * collects extension dimension names. Runtime preparation then expands templates per free
 * dimension, generates period, combined, module and access management structures, and prunes
 * objects marked invalid.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using WelraTro.DataAccess;
using WelraTro.Framework.Meta.Custom;
using WelraTro.Toolkit;
using WelraTro.Toolkit.Data;

namespace WelraTro.Framework.Meta
{
	/// <summary>
	/// The XmlInclude lets a serialized document hold the EncryptedMetaModel subtype, which is what
	/// Encrypt returns.
	/// </summary>
	[XmlRoot("Model")]
	[XmlInclude(typeof (EncryptedMetaModel))]
	public class MetaModel : MetaBase
	{
		#region Constants
		public const string REPOSITORY_PATH = "(Repository)";
		public const string BASEMODEL = "(base model)";
		public const string UNNAMED = "(unnamed)";
		/// <summary>
		/// Name of the mini-table dimension that AddModuleDimension creates and that AddVirtualLink
		/// joins factsets to.
		/// </summary>
		public const string MODULE_DIMENSION = "SOLRODORModule";
		/// <summary>
		/// Attribute name that AddVirtualModuleAttribute adds to factsets; it is also the left side
		/// of the virtual link formula.
		/// </summary>
		public const string MODULE_FK_NAME = "__SOLRODORModule_Name";
		public const string SOLRODOR_SYS_EXTENSION = "META_CUSTOMIZATION";
		public const string SOLRODOR_SYS_EXTENSION_DESC = "Customized Integration";
		/// <summary>
		/// "Name" is reused in three places: as an attribute name in mini-table dimensions, as a
		/// column formula, and as a placeholder key in CreateReplacer.
		/// </summary>
		public const string MODULE_NAME = "Name";
		const string MODULE_DESCR = "Description";
		const string MODULE_DISPLAYNAME = "Module";
		const string MODULE_ATTRIBUTE_DISPLAYNAME = "Module";
		/// <summary>
		/// AddModuleDimension skips the dimensions of the module with this name when it collects
		/// module dimensions.
		/// </summary>
		const string ACCESS_MANAGEMENT_NAME = "AccessManagement";
		const string ACCESS_MANAGEMENT_DISPLAYNAME = "Access Management";
		/// <summary>
		/// PrepareAccessManagementModule finds or creates the dimension with this name, and
		/// CreateAccessManagementModule gives it one foreign-key attribute per lookup dimension.
		/// </summary>
		public const string LOOKUP_DIMENSION_NAME = "LookupDimensions";
		const string LOOKUP_DIMENSION_DISPLAYNAME = "Dimensions";
		/// <summary>
		/// This second access management dimension receives the foreign key for the module
		/// dimension only.
		/// </summary>
		const string MODULE_DIMENSION_NAME = "Modules";
		const string MODULE_DIMENSION_DISPLAYNAME = "Modules";
		public const string ACCOUNT_TREES_NAME = "SOLRODORExpandedAccountTrees";
		public const string ACCOUNT_TREES_COMPANY = "Company";
		public const string ACCOUNT_TREES_TREENAME = "TreeName";
		public const string ACCOUNT_TREES_ACCOUNT = "Account";
		#endregion

		#region Members
		/// <summary>
		/// Only the IsModified setter writes isModified and modifyCount, so the two always change
		/// together.
		/// </summary>
		protected bool isModified;
		protected int modifyCount;
		protected bool checkAgainstDatabase;
		protected string changeLog;
		protected string version;
		/// <summary>
		/// Lets Fixup skip its work after the first run unless the caller forces it.
		/// </summary>
		protected bool fixupDone;
		protected bool linkOnlyViaFactset;
		protected bool linkOnlyOneDirection;
		protected TermReplacer termReplacer;
		protected string requiredObjectsQuery;
		protected string moduleDefaultDisplayNameQuery;
		protected string attributeDefaultDisplayNameQuery;
		protected string systemVersionQuery;
		protected string currentSystemVersion;
		protected bool requireLicense;
		protected string prerequisites;
		protected ModelType modelType;
		protected string defaultDictionaryName;
		protected string defaultAutoCondition;
		protected string templateArguments;
		protected string compatibilityVersion;
		protected string createdBy;
		protected string defaultSchema;
		protected string systemVersions;
		protected bool useSequenceNumber;
		protected bool isDatawarehouse;
		/// <summary>
		/// Filled lazily by PeriodDimension; because ?? only stores a non-null result, the search
		/// repeats on each read until a period dimension exists.
		/// </summary>
		protected MetaDimension periodDimension;
		protected bool isStagingModel;
		/// <summary>
		/// Set by PrepareAccessManagementModule, but AccessManagementModule keeps returning null
		/// until accessManagementModulePopulated is true.
		/// </summary>
		MetaModule accessManagementModule;
		bool accessManagementModulePopulated;
		/// <summary>
		/// Computed on the first read of AutoConditionDimensions and never recomputed, so
		/// dimensions added or renamed afterwards are not reflected.
		/// </summary>
		readonly Lazy<IDictionary<string, MetaDimension>> _autoConditionDimensions;
		string _companyScript;
		/// <summary>
		/// Cached XML text of this model, reused by CloneBySerialization; any IsModified assignment
		/// sets it back to null.
		/// </summary>
		string _serializedVersion;
		protected byte[] runtimeVersion;

		/// <summary>
		/// Keyed by "internalId1_internalId2" in argument order, so (a,b) and (b,a) are cached
		/// separately; the cache is emptied each time IsModified is set to true.
		/// </summary>
		readonly ConcurrentDictionary<string, bool> _areConnectedCache = new ConcurrentDictionary<string, bool>();
		/// <summary>
		/// Filled by Fixup with the first dot-separated part of each RQL attribute formula; Fixup
		/// only adds to it, and the HashSet drops duplicates on a forced second run.
		/// </summary>
		public HashSet<string> ExtensionDimensions = new HashSet<string>();
		#endregion

		#region Constructors

		/// <summary>
		/// XmlSerializer also calls this constructor, so a loaded model starts from these values
		/// and the serializer only overwrites what the XML contains. Fields are written directly,
		/// so a new model starts with IsModified false and ModifyCount 0. The defaults match the
		/// DefaultValue attributes, so XmlSerializer leaves such values out when it writes.
		/// </summary>
		public MetaModel()
		{
			RootModules = new MetaModuleCollection();
			AllModules = new MetaModuleCollection();
			MetaDimensions = new MetaDimensionCollection();
			Templates = new MetaDimensionCollection();
			FunctionDefinitions = new FunctionDefinitionCollection();
			TermDictionaries = new TermDictionaryCollection();
			ModelExtensions = new List<ModelExtensionInfo>();
			termReplacer = new TermReplacer(null);

			PropertyChanges = null;

			name = string.Empty;

			modifyCount = 0;
			IsEncrypted = false;
			checkAgainstDatabase = true;
			fixupDone = false;
			version = "1.0";
			linkOnlyViaFactset = false;
			linkOnlyOneDirection = true;
			defaultDictionaryName = "English (US)";
			requiredObjectsQuery = string.Empty;
			moduleDefaultDisplayNameQuery = string.Empty;
			currentSystemVersion = string.Empty;
			systemVersionQuery = string.Empty;
			requireLicense = false;
			defaultAutoCondition = string.Empty;
			compatibilityVersion = string.Empty;
			createdBy = string.Empty;
			ChangeMode = ChangeMode.None;
			defaultSchema = "dbo";
			useSequenceNumber = true;
			isDatawarehouse = false;
			systemVersions = string.Empty;
			templateArguments = string.Empty;
			isStagingModel = false;
			isModified = false;
			_companyScript = string.Empty;
			// Lazy uses its default thread-safety mode, so FindAutoConditionDimensions runs at
			// most once even under concurrent reads.
			_autoConditionDimensions = new Lazy<IDictionary<string, MetaDimension>>(FindAutoConditionDimensions);
		}
		#endregion

		#region Public Properties
		[XmlAttribute("isStaging")]
		[Browsable(true)]
		[Category("Advanced")]
		[Description("If this value is 'true', the model is a staging model.")]
		[DefaultValue(false)]
		public bool IsStagingModel
		{
			get { return isStagingModel; }
			set
			{
				// Deserialization also goes through these guarded setters, so a value that differs
				// from the constructor default sets IsModified during load; Clone resets it
				// afterwards.
				if (isStagingModel == value)
					return;

				IsModified = true;
				isStagingModel = value;
			}
		}

		[XmlAttribute("systemVersionQuery")]
		[Browsable(true)]
		[Category("Advanced")]
		[Description("An SQL query that returns the application database version code from the system connection. This code is used to activate property changes, which depend on the system version.")]
		[DefaultValue("")]
		public string SystemVersionQuery
		{
			get { return systemVersionQuery; }
			set
			{
				if (systemVersionQuery == value)
					return;

				IsModified = true;
				systemVersionQuery = value;
			}
		}

		[XmlAttribute("prerequisites")]
		[DefaultValue("")]
		[Browsable(true)]
		[Category("Advanced")]
		[Description("Not implemented - intended for use in a ModelExtension. Contains a comma separated list of prerequisite model extensions.")]
		public string Prerequisites
		{
			get { return prerequisites; }
			set
			{
				if (prerequisites == value)
					return;

				IsModified = true;
				prerequisites = value;
			}
		}

		[XmlAttribute("modelType")]
		[DefaultValue(ModelType.BaseModel)]
		[Browsable(true)]
		[Category("Read-Only")]
		[ReadOnly(true)]
		[Description("A BaseModel for an integration can be customized into a CustomizedModel. From the CustomizedModel, a ModelExtension can be extracted, containing only the added, customized objects. The reporting applications use a RuntimeModel, which is expanded and adaptyed from a BaseModel or from a CustomizedModel.")]
		public ModelType ModelType
		{
			get { return modelType; }
			set
			{
				// The switch runs even when the value is unchanged, so reassigning the same type
				// still resets ChangeMode. RuntimeModel maps to Custom just like CustomizedModel,
				// and any other ModelType leaves ChangeMode as it was. IsModified is raised only
				// on a real change.
				bool change = modelType != value;
				modelType = value;
				switch (modelType)
				{
					case ModelType.BaseModel:
						ChangeMode = ChangeMode.Base;
						break;

					case ModelType.CustomizedModel:
						ChangeMode = ChangeMode.Custom;
						break;

					case ModelType.RuntimeModel:
						ChangeMode = ChangeMode.Custom;
						break;
				}
				if (change)
					IsModified = true;
			}
		}

		[XmlAttribute("defaultSchema")]
		[Browsable(true)]
		[Category("Advanced")]
		[Description("The default schema used .")]
		[DefaultValue("dbo")]

		public string DefaultSchema
		{
			get { return defaultSchema; }
			set
			{
				if (defaultSchema == value)
					return;

				IsModified = true;
				defaultSchema = value;
			}
		}

		[Browsable(true)]
		[Category("Advanced")]
		[Description("A comma separated list of the application database versions supported.")]
		[DefaultValue("")]
		[XmlAttribute("systemVersions")]
		public string SystemVersions
		{
			get { return systemVersions; }
			set
			{
				if (systemVersions == value)
					return;

				IsModified = true;
				systemVersions = value;
			}
		}

		[XmlAttribute("UseSequenceNumber")]
		[Browsable(true)]
		[Category("Advanced")]
		[Description("If this value is 'true', SequenceNumber is used for sorting attributes.")]
		[DefaultValue(true)]
		[MetaProperty(Customizable = true)]
		public bool UseSequenceNumber
		{
			get { return useSequenceNumber; }
			set
			{
				if (useSequenceNumber == value)
					return;

				IsModified = true;
				useSequenceNumber = value;
			}
		}

		[XmlAttribute("IsDatawarehouse")]
		[Browsable(true)]
		[Category("Advanced")]
		[ReadOnly(true)]
		[Description("If this value is 'true', Data Warehouse tables and columns are created automatically.")]
		[DefaultValue(false)]
		[MetaProperty(Customizable = true)]
		public bool IsDatawarehouse
		{
			get { return isDatawarehouse; }
			set
			{
				if (isDatawarehouse == value)
					return;

				IsModified = true;
				isDatawarehouse = value;
			}
		}

		[XmlAttribute("templateArgs")]
		[Browsable(true)]
		[Category("Advanced")]
		[Description("Arguments for substitution in dimension templates, attribute templates and link templates. Format: config0,index0,code0,name0;config1,index1,code1,name1...")]
		[DefaultValue("")]
		[MetaProperty(Customizable = true, SystemDependent = true)]
		[Editor("WelraTro.MetaDesignerUI.PropertyEditors.TextPropertyEditor", typeof(System.Drawing.Design.UITypeEditor))]
		public string TemplateArguments
		{
			get { return templateArguments; }
			set
			{
				if (templateArguments == value)
					return;
				// This setter and the next ones follow the same pattern in the other order: the
				// field is assigned before IsModified, so the setter's cache clearing happens
				// after the new value is in place.
				templateArguments = value;
				IsModified = true;
			}
		}

		[XmlAttribute("defaultDictionaryName")]
		[Browsable(true)]
		[Category("Advanced")]
		[Description("The name refers to the dictionary used when a reporting application is started the first time.")]
		[DefaultValue("English (US)")]
		[MetaProperty(Customizable = true, SystemDependent = true)]
		public string DefaultDictionaryName
		{
			get { return defaultDictionaryName; }
			set
			{
				if (defaultDictionaryName == value)
					return;
				defaultDictionaryName = value;
				IsModified = true;
			}
		}

		[XmlAttribute("defaultAutoCond")]
		[Browsable(true)]
		[Category("Advanced")]
		[Description("When a dimension is created from an SQL table, the AutoCondition property is set to this RQL phrase.")]
		[DefaultValue("")]
		public string DefaultAutoCondition
		{
			get { return defaultAutoCondition; }
			set
			{
				if (defaultAutoCondition == value)
					return;
				defaultAutoCondition = value;
				IsModified = true;
			}
		}

		[XmlAttribute("requireLicense")]
		[Category("Read-Only")]
		[ReadOnly(true)]
		[Description("Indicates whether this model requires a license to be used.")]
		[DefaultValue(false)]
		public bool RequireLicense
		{
			get { return requireLicense; }
			set
			{
				if (requireLicense == value)
					return;
				requireLicense = value;
				IsModified = true;
			}
		}

		[XmlAttribute("currentSystemVersion")]
		[Category("Advanced")]
		[Description("The current version of the application database.")]
		public string CurrentSystemVersion
		{
			get { return currentSystemVersion; }
			set
			{
				// Unlike its neighbours, this setter never touches IsModified, so setting the
				// version at runtime neither marks the model changed nor clears the caches.
				if (currentSystemVersion == value)
					return;
				currentSystemVersion = value;
			}
		}

		[XmlIgnore]
		[Browsable(true)]
		[Category("Common")]
		[Description("Version history.")]
		[DefaultValue("")]
		[Editor("WelraTro.MetaDesignerUI.PropertyEditors.TextPropertyEditor", typeof(System.Drawing.Design.UITypeEditor))]
		public string ChangeLog
		{
			get { return changeLog; }
			set
			{
				if (changeLog == value)
					return;
				changeLog = value;
				IsModified = true;
			}
		}

		[XmlIgnore]
		[Browsable(true)]
		[Category("Advanced")]
		[Description("Major/minor version, e.g. '1.39'. Build and revision will be added automatically.")]
		public string Version
		{
			get { return version; }
			set
			{
				if (version == value)
					return;
				version = value;
				IsModified = true;
			}
		}

		[XmlIgnore]
		[Browsable(false)]
		public byte[] RuntimeVersion
		{
			get { return runtimeVersion; }
			set
			{
				// byte[] is compared by reference, so assigning a new array with equal contents
				// still counts as a change and raises IsModified.
				if (runtimeVersion == value)
					return;
				runtimeVersion = value;
				IsModified = true;
			}
		}


		[XmlAttribute("check")]
		[Category("Advanced")]
		[Description("If the value is true, the model is checked against the database at runtime. Model objects not supported by the database are removed.")]
		[DefaultValue(true)]
		public bool CheckAgainstDataBase
		{
			get { return checkAgainstDatabase; }
			set
			{
				if (checkAgainstDatabase == value)
					return;
				checkAgainstDatabase = value;
				IsModified = true;
			}
		}

		[XmlAttribute("linkOnlyOneDirection")]
		[Category("Advanced")]
		[Description("Linking two dimensions in multiple steps must follow the same direction if this property is true.")]
		[DefaultValue(true)]
		public bool LinkOnlyOneDirection
		{
			get { return linkOnlyOneDirection; }
			set
			{
				if (linkOnlyOneDirection == value)
					return;
				linkOnlyOneDirection = value;
				IsModified = true;
			}
		}

		[XmlAttribute("linkOnlyViaFactset")]
		[Category("Advanced")]
		[Description("Linking two dimensions in multiple steps has to go via a factset in the query if this property is true.")]
		[DefaultValue(false)]
		public bool LinkOnlyViaFactset
		{
			get { return linkOnlyViaFactset; }
			set
			{
				if (linkOnlyViaFactset == value)
					return;
				linkOnlyViaFactset = value;
				IsModified = true;
			}
		}

		[XmlAttribute("reqObjQuery")]
		[Category("Advanced")]
		[Description("SQL query, retrieves tuples to be matched by tuples in RequiredObjects")]
		[DefaultValue("")]
		[MetaProperty(Customizable = true, SystemDependent = true)]
		[Editor("WelraTro.MetaDesignerUI.PropertyEditors.TextPropertyEditor", typeof(System.Drawing.Design.UITypeEditor))]
		public string RequiredObjectsQuery
		{
			get { return requiredObjectsQuery; }
			set
			{
				if (requiredObjectsQuery == value)
					return;
				requiredObjectsQuery = value;
				IsModified = true;
			}
		}

		[XmlAttribute("modDisplayNameQuery")]
		[Category("Advanced")]
		[Description("SQL query, retrieves Name, DefaultDisplayName for modules")]
		[DefaultValue("")]
		[MetaProperty(Customizable = true, SystemDependent = true)]
		[Editor("WelraTro.MetaDesignerUI.PropertyEditors.TextPropertyEditor", typeof(System.Drawing.Design.UITypeEditor))]
		public string ModuleDefaultDisplayNameQuery
		{
			get { return moduleDefaultDisplayNameQuery; }
			set
			{
				if (moduleDefaultDisplayNameQuery == value)
					return;
				moduleDefaultDisplayNameQuery = value;
				IsModified = true;
			}
		}

		[XmlAttribute("attrDisplayNameQuery")]
		[Category("Advanced")]
		[Description("SQL query, retrieves Dimension, AttributeName, DefaultDisplayName for attributes")]
		[DefaultValue("")]
		[MetaProperty(Customizable = true, SystemDependent = true)]
		[Editor("WelraTro.MetaDesignerUI.PropertyEditors.TextPropertyEditor", typeof(System.Drawing.Design.UITypeEditor))]
		public string AttributeDefaultDisplayNameQuery
		{
			get { return attributeDefaultDisplayNameQuery; }
			set
			{
				if (attributeDefaultDisplayNameQuery == value)
					return;
				attributeDefaultDisplayNameQuery = value;
				IsModified = true;
			}
		}

		[XmlAttribute("companyScript")]
		[Category("Advanced")]
		[Description("SQL script to update company database")]
		[DefaultValue("")]
		[MetaProperty(Customizable = true, SystemDependent = true)]
		[Editor("WelraTro.MetaDesignerUI.PropertyEditors.SqlPropertyEditor", typeof(System.Drawing.Design.UITypeEditor))]
		public string CompanyScript
		{
			get { return _companyScript; }
			set
			{
				if (_companyScript == value)
					return;
				_companyScript = value;
				IsModified = true;
			}
		}

		[XmlIgnore]
		[Browsable(false)]
		public Guid Id { get; set; }

		[XmlIgnore]
		[Browsable(false)]
		public ChangeMode ChangeMode { get; set; }

		[XmlIgnore]
		[Browsable(false)]
		public string IntegrationName { get; set; }

		[XmlIgnore]
		[Browsable(false)]
		public override MetaBase Parent
		{
			// The model is the root of the MetaBase tree, so it has no parent.
			get { return null; }
		}

		[XmlIgnore]
		[Category("Read-Only")]
		[ReadOnly(true)]
		[Description("Application compatibility version.")]
		public string CompatibilityVersion
		{
			get { return compatibilityVersion; }
			set
			{
				if (compatibilityVersion == value)
					return;
				IsModified = true;
				compatibilityVersion = value;
			}
		}


		[XmlIgnore]
		[Category("Read-Only")]
		[ReadOnly(true)]
		[Description("The creator of the model")]
		[DefaultValue("")]

		public string CreatedBy
		{
			get { return createdBy; }
			set
			{
				if (createdBy == value)
					return;
				IsModified = true;
				createdBy = value;
			}
		}

		[XmlIgnore]
		[Category("Read-Only")]
		[ReadOnly(true)]
		[Description("The creator of the model")]
		[DefaultValue("")]
		public string ExtensionNames
		{
			get
			{
				// Only entries whose ModelType is ModelExtension are included, and their names are
				// joined with a comma separator; an empty list gives an empty join.
				var names = new List<string>();
				ModelExtensions.ForEach(mxi =>
				{
					if (mxi.ModelType == ModelType.ModelExtension)
						names.Add(mxi.Name);
				});
				return StringUtils.Join(string.Empty, string.Empty, ",", names.ToArray());
			}
		}

		[XmlIgnore]
		[Browsable(false)]
		public string CompanyName { get; set; }

		[XmlIgnore]
		[Category("Read-Only")]
		public bool IsSystemVersionSupported
		{
			get
			{
				// An empty SystemVersions list means every version is accepted. Otherwise each
				// comma-separated entry is trimmed and compared exactly, case-sensitive. Example:
				// "7.0, 7.1" with current "7.1" splits into "7.0" and " 7.1", and the trimmed
				// second entry matches. CurrentSystemVersion itself is not trimmed.
				if (string.IsNullOrEmpty(SystemVersions))
					return true;
				return SystemVersions.Split(',').Any(ver => ver.Trim() == CurrentSystemVersion);
			}
		}

		[XmlIgnore]
		[Category("Read-Only")]
		public MetaDimension PeriodDimension
		{
			get { return periodDimension ?? (periodDimension = MetaDimensions.Find(dim => dim.DimensionType == DimensionType.PeriodDimension)); }
		}

		[Browsable(false)]
		[XmlIgnore]
		public override int SequenceNumber
		{
			// The model has no ordering position among siblings, so this is fixed at 0.
			get { return 0; }
		}

		#endregion

		#region Properties
		[Browsable(false)]
		public MetaModuleCollection RootModules { get; set; }

		[Browsable(false)]
		[XmlIgnore]
		public MetaModuleCollection AllModules { get; set; }

		[Browsable(false)]
		public MetaDimensionCollection MetaDimensions { get; set; }


		[Browsable(false)]
		public MetaDimensionCollection Templates { get; set; }

		[Browsable(false)]
		public FunctionDefinitionCollection FunctionDefinitions { get; set; }

		[Browsable(false)]
		public TermDictionaryCollection TermDictionaries { get; set; }

		[Browsable(false)]
		[XmlIgnore]
		public MetaModule AccessManagementModule
		{
			// Stays null until CreateAccessManagementModule has finished, even after
			// PrepareAccessManagementModule has created the module.
			get { return accessManagementModulePopulated ? accessManagementModule : default(MetaModule); }
		}

		[Browsable(false)]
		[XmlIgnore]
		public bool IsModified
		{
			get { return isModified; }
			set
			{
				// Every assignment, true or false, stamps the time and drops the serialized cache.
				// True increments the counter and false resets it to 0. Example: three edits give
				// ModifyCount 3, and a save that sets false brings it back to 0. Only true clears
				// the connectivity cache.
				LastModifiedDate = DateTime.Now;
				modifyCount = value ? modifyCount + 1 : 0;
				isModified = value;
				_serializedVersion = null;
				if (value)
					_areConnectedCache.Clear();
			}
		}

		[Browsable(false)]
		[XmlIgnore]
		public DateTime? LastModifiedDate { get; set; }

		[Browsable(false)]
		[XmlIgnore]
		public bool IsCompanyModel
		{
			// A runtime model is treated as a company model; GetFreeMetaObjects depends on this.
			get { return ModelType == ModelType.RuntimeModel; }
		}

		[Browsable(false)]
		[XmlIgnore]
		[Obsolete("Applies to BI360. Obsolete in Genesis.")]
		public bool IsDynamicModel
		{
			get
			{
				// The model counts as dynamic if either model-level display name query is set, or
				// if any dimension has its own DisplayNameQuery.
				if (!string.IsNullOrEmpty(ModuleDefaultDisplayNameQuery) ||
				    !string.IsNullOrEmpty(AttributeDefaultDisplayNameQuery))
					return true;
				return MetaDimensions.Find(dim => !string.IsNullOrEmpty(dim.DisplayNameQuery)) != null;
			}
		}


		[Category("Read-Only")]
		[Description("Number of modifications to the model since the last Load/Save.")]
		[XmlIgnore]
		public int ModifyCount
		{
			get { return modifyCount; }
		}

		[Browsable(false)]
		[XmlIgnore]
		public virtual bool IsEncrypted { get; set; }

		[XmlIgnore]
		[Browsable(false)]
		public override MetaModel Model
		{
			// The model is its own Model; assignments are ignored, so child code that sets Model
			// on the root has no effect.
			get { return this; }
			set { }
		}

		[XmlIgnore]
		[Browsable(false)]
		public bool IsEmpty
		{
			// Only dimensions are counted, so a model that has modules or term dictionaries but no
			// dimensions still reports empty.
			get { return MetaDimensions.Count == 0; }
		}

		[Browsable(false)]
		public List<ModelExtensionInfo> ModelExtensions { get; set; }

		[XmlIgnore]
		[Browsable(false)]
		public override DisplayType DisplayType
		{
			get { return DisplayType.MetaModel; }
		}

		[XmlIgnore]
		[Browsable(false)]
		public bool ContainsNamedExtension
		{
			get { return ModelExtensions.Find(x => x.IsNamedExtension) != null; }
		}

		[XmlIgnore]
		[Browsable(false)]
		public string SortDictionary { get; set; }

		[XmlIgnore]
		[Browsable(false)]
		public IDictionary<string, MetaDimension> AutoConditionDimensions => _autoConditionDimensions.Value;

		#endregion

		/// <summary>
		/// Maps SQL Server type names by exact, case-sensitive match. Any name not listed, such as
		/// varchar, nvarchar or an upper-case "DATETIME", falls through to Text. binary maps to
		/// Number, and timestamp maps to Long like bigint.
		/// </summary>
		public static DataType ToDataType(string nativeDataType)
		{
			switch (nativeDataType)
			{
				case "bit":
					return DataType.Boolean;

				case "int":
				case "smallint":
				case "tinyint":
				case "numeric":
				case "decimal":
				case "float":
				case "real":
				case "binary":
				case "smallmoney":
					return DataType.Number;

				case "bigint":
				case "timestamp":
					return DataType.Long;

				case "datetime":
				case "smalldatetime":
					return DataType.DateTime;

				case "money":
					return DataType.Money;
				case "sql_variant":
					return DataType.Object;

				default:
					return DataType.Text;
			}
		}

		public static bool IsMeasure(string nativeDataType)
		{
			// Only approximate and fixed-point numeric types count as measures. Example: "int"
			// maps to Number but is not a measure; "money" maps to Money and is a measure;
			// "smallmoney" is Number and not a measure.
			if (nativeDataType == "real" || nativeDataType == "float" || nativeDataType == "numeric" || nativeDataType == "decimal" || nativeDataType == "money")
				return true;
			return false;
		}

		public static bool IsNameValid(string name)
		{
			// Rejects null, empty and any name containing a square bracket; formulas built in this
			// class, such as the link formulas, quote names with brackets.
			return !string.IsNullOrEmpty(name) && !name.Contains("[") && !name.Contains("]");
		}


		public static MetaModel Clone(MetaModel model, string newName)
		{
			// Deep copy through an XML round trip. Fixup has to run before any other call because
			// deserialization does not rebuild back-references or AllModules.
			var clone = CloneBySerialization(model);
			if (clone == null)
				return null;
			clone.Fixup();
			clone.Name = newName;
			// The copies below restore XmlIgnore values that the round trip drops. They go through
			// guarded setters, so any value that differs from the clone's default sets IsModified
			// again. Example: a source Version of "1.39" leaves the clone with IsModified true and
			// ModifyCount 1.
			clone.IsModified = false;
			clone.CompatibilityVersion = model.CompatibilityVersion;
			clone.CreatedBy = model.CreatedBy;
			clone.CurrentSystemVersion = model.CurrentSystemVersion;
			clone.ChangeLog = model.ChangeLog;
			clone.Version = model.Version;
			clone.IntegrationName = model.IntegrationName;
			clone.RuntimeVersion = model.RuntimeVersion;
			return clone;
		}

		static MetaModel CloneBySerialization(MetaModel model)
		{
			// The XML text is serialized once and reused until an IsModified assignment clears it.
			// The cache is only correct as long as every change to the model passes through
			// IsModified.
			if (model._serializedVersion == null)
			{
				using (var stream = new StringWriter())
				{
					XmlUtils.Serialize(model, stream);
					model._serializedVersion = stream.ToString();
				}
			}

			return XmlUtils.DeserializeFromString<MetaModel>(model._serializedVersion);
		}

		public override void Remove(MetaBaseList removedObjects)
		{
			// The removedObjects list is ignored; removing the model only removes its term.
			RemoveTerm();
		}

		public override MetaBase FindMatchingMetaObject(MetaModel model)
		{
			// Matches by name alone; any model with the same Name is returned as the counterpart.
			if (Name != model.Name)
				return null;
			return model;
		}


		public override bool ContainsExtension(string extensionTag)
		{
			// The model itself counts if it is customized and either has no ExtensionName or has
			// the requested tag. Otherwise every child collection is asked in turn.
			if (customization == Customization.Customized && (
				string.IsNullOrEmpty(ExtensionName) || ExtensionName == extensionTag))
				return true;
			if (MetaDimensions.ContainsExtension(extensionTag))
				return true;

			if (Templates.ContainsExtension(extensionTag))
				return true;

			// AllModules is XmlIgnore and rebuilt by Fixup, so on a freshly deserialized model no
			// modules are checked until Fixup has run.
			if (AllModules.ContainsExtension(extensionTag))
				return true;

			if (FunctionDefinitions.ContainsExtension(extensionTag))
				return true;

			if (TermDictionaries.ContainsExtension(extensionTag))
				return true;

			return PropertyChanges != null && PropertyChanges.ContainsExtension(extensionTag);
		}

		public void SaveBaseModelValues()
		{
			// Property changes are gathered with templates included and customized entries only.
			var pchanges = GetAllPropertyChanges(true);
			foreach (PropertyChange pc in pchanges)
				pc.SaveBaseModelValues();
		}

		public void RestoreBaseModelValues()
		{
			var pchanges = GetAllPropertyChanges(true);
			foreach (PropertyChange pc in pchanges)
				pc.RestoreBaseModelValues();
		}

		public MetaBaseList GetAllPropertyChanges(bool customizedOnly)
		{
			// Passes includeTemplates and propertyChangesOnly, so template objects are searched
			// but only their property changes are returned.
			return GetAllMetaObjects(customizedOnly, true, true);
		}

		public MetaBaseList GetCustomizedMetaObjects()
		{
			return GetAllMetaObjects(true, true, false);
		}

		public MetaBaseList GetAllMetaObjects()
		{
			return GetAllMetaObjects(false);
		}

		public MetaBaseList GetAllMetaObjects(bool customizedOnly)
		{
			return GetAllMetaObjects(customizedOnly, false, false);
		}

		public IEnumerable<string> GetAllTermRefs(bool customizedOnly = false)
		{
			var objects = GetAllMetaObjects(customizedOnly);
			// One TermRef per object from GetAllMetaObjects, in that method's order.
			var termRefs = objects.Select(mb => mb.TermRef).ToList();

			MetaDimensions.ForEach(dim =>
			{
				// With customizedOnly set, a mini-table dimension is included when its
				// Customization equals the model's own Customization value, not a fixed Customized
				// value.
				if (dim.BasedOnType == BasedOnType.MiniTable && (!customizedOnly || dim.Customization == Customization))
					termRefs.AddRange(TermDictionaryHelper.GetMiniTableTermRefs(dim));
			});

			return termRefs;
		}


		public MetaBaseList GetAllMetaObjects(bool customizedOnly, bool includeTemplates, bool propertyChangesOnly)
		{
			// Objects are appended in a fixed order: root modules, dimensions (with their
			// attributes, links, property changes and parameters), function definitions, term
			// dictionaries with their extensions, then the model's own property changes.
			// customizedOnly keeps only Customized entries. With propertyChangesOnly set, the
			// owning objects are left out but their property changes are still collected.
			var lst = new MetaBaseList();

			RootModules.ForEach(mod =>
			{
				if (!propertyChangesOnly && (!customizedOnly || mod.Customization == Customization.Customized))
					lst.Add(mod);
				if (mod.PropertyChanges != null)
					mod.PropertyChanges.ForEach(pch =>
					{
						if (!customizedOnly || pch.Customization == Customization.Customized)
							lst.Add(pch);
					});
			});

			var dimensions = new List<MetaDimension>();
			// The lists are copied so that templates can be appended without changing the model's
			// own collections.
			dimensions.AddRange(MetaDimensions);
			if (includeTemplates)
				dimensions.AddRange(Templates);

			dimensions.ForEach(dim =>
			{
				if (!propertyChangesOnly && (!customizedOnly || dim.Customization == Customization.Customized))
					lst.Add(dim);

				var dimattrs = new List<DimensionAttribute>(dim.DimensionAttributes);
				if (includeTemplates)
					dimattrs.AddRange(dim.AttributeTemplates);

				dimattrs.ForEach(attr =>
				{
					if (!propertyChangesOnly && (!customizedOnly || attr.Customization == Customization.Customized))
						lst.Add(attr);
					if (attr.PropertyChanges != null)
						attr.PropertyChanges.ForEach(pch =>
						{
							if (!customizedOnly || pch.Customization == Customization.Customized)
								lst.Add(pch);
						});
				});

				var links = new List<Link>(dim.Links);
				if (includeTemplates)
					links.AddRange(dim.LinkTemplates);

				links.ForEach(lnk =>
				{
					if (!propertyChangesOnly && (!customizedOnly || lnk.Customization == Customization.Customized))
						lst.Add(lnk);
					if (lnk.PropertyChanges != null)
						lnk.PropertyChanges.ForEach(pch =>
						{
							if (!customizedOnly || pch.Customization == Customization.Customized)
								lst.Add(pch);
						});
				});

				if (dim.PropertyChanges != null)
					dim.PropertyChanges.ForEach(pch =>
					{
						if (!customizedOnly || pch.Customization == Customization.Customized)
							lst.Add(pch);
					});
				if (dim.Parameters != null)
					dim.Parameters.ForEach(par =>
					{
						if (!customizedOnly || par.Customization == Customization.Customized)
						{
							// A parameter and its prompt term pass the filter together, so they
							// are always added as a pair.
							lst.Add(par);
							lst.Add(par.PromptTerm);
						}
					});
			});

			FunctionDefinitions.ForEach(fd =>
			{
				if (!propertyChangesOnly && (!customizedOnly || fd.Customization == Customization.Customized))
					lst.Add(fd);
				if (fd.PropertyChanges != null)
					fd.PropertyChanges.ForEach(pch =>
					{
						if (!customizedOnly || pch.Customization == Customization.Customized)
							lst.Add(pch);
					});
			});

			TermDictionaries.ForEach(td =>
			{
				if (!propertyChangesOnly && (!customizedOnly || td.Customization == Customization.Customized))
					lst.Add(td);
				if (td.TermDictionaryExtensions != null)
					td.TermDictionaryExtensions.ForEach(tdx =>
					{
						// Dictionary extensions are not property changes, so propertyChangesOnly
						// skips them just like their dictionaries.
						if (!propertyChangesOnly && (!customizedOnly || tdx.Customization == Customization.Customized))
							lst.Add(tdx);
					});
			});

			if (PropertyChanges != null)
				PropertyChanges.ForEach(pch =>
				{
					if (!customizedOnly || pch.Customization == Customization.Customized)
						lst.Add(pch);
				});

			return lst;
		}

		public IReadOnlyCollection<MetaBase> GetFreeMetaObjects()
		{
			var lst = new List<MetaBase>();
			// Free objects exist only in runtime models; for any other model type the result is an
			// empty list.
			if (!IsCompanyModel)
				return lst;

			foreach (var meta in GetDimensions(DimensionType.FreeDimension))
			{
				lst.Add(meta);
				lst.AddRange(meta.DimensionAttributes);
			}
			return lst;
		}


		public IEnumerable<string> GetFreeTermRefs()
		{
			var termRefs = GetFreeMetaObjects().Select(mb => mb.TermRef).ToList();
			// Sorted so callers get a stable order no matter how dimensions and attributes are
			// ordered.
			termRefs.Sort();
			return termRefs;
		}

		public string ReplaceTerms(string s)
		{
			return termReplacer.Replace(s);
		}

		public string[] GetTermDictionaryNames()
		{
			// Sorts the model's TermDictionaries collection in place as a side effect before
			// reading the names.
			TermDictionaries.Sort();
			var termDictNames = TermDictionaries.Select(dct => dct.Name).ToList();
			// With no dictionaries the result is just the default name, e.g. ["English (US)"] on a
			// new model.
			if (termDictNames.Count == 0)
				termDictNames.Add(DefaultDictionaryName);
			return termDictNames.ToArray();
		}

		public MetaDimension FindDimension(DimensionType dtype)
		{
			// Returns the first dimension of that type in collection order, or null if there is
			// none.
			return MetaDimensions.Find(d => d.DimensionType == dtype);
		}

		public IReadOnlyCollection<MetaDimension> GetDimensions(DimensionType dtype)
		{
			return MetaDimensions.FindAll(d => d.DimensionType == dtype);
		}

		public List<MasterDetailGroup> GetMasterDetailGroups()
		{
			// The group is created once and never reset, so details found on later master factsets
			// are added to the first group found. Example: links F1→F2 and F3→F4 give one group
			// {F1,F2,F4}; the second loop then adds F3 as its own group.
			var groups = new List<MasterDetailGroup>();
			MasterDetailGroup group = null;

			foreach (MetaDimension dim in MetaDimensions)
			{
				if (dim.DimensionType == DimensionType.Factset && dim.SubDimensions.Count == 0)
				{
					foreach (Link lnk in dim.Links)
						if (lnk.ToDimension.DimensionType == DimensionType.Factset && dim.SubDimensions.Count == 0)
						{
							if (group == null)
							{
								group = new MasterDetailGroup(dim);
								groups.Add(group);
							}
							group.Add(lnk.ToDimension);
						}
				}
			}

			// Every factset that no group contains yet becomes a single-member group, so each
			// factset ends up in some group.
			foreach (MetaDimension dim in GetDimensions(DimensionType.Factset))
			{
				if (!groups.Any(mdg1 => mdg1.Contains(dim)))
					groups.Add(new MasterDetailGroup(dim));
			}

			// Only groups with more than one member are checked, and the first offending group
			// throws.
			foreach (var mdg in groups.Where(mdg => mdg.Count > 1 && mdg.ContainsCombinedDimensions))
			{
				throw new MetaModelException(" Master-Detail group " + string.Join(",", mdg.GetNames(true)) + " contains combined dimensions. This is not supported.");
			}

			return groups;
		}

		int SetDataType(MetaDimension dim, IDatabase conn)
		{
			// Passing null as the attribute list means every matching attribute is updated.
			return SetDataType(dim, null, conn);
		}

		public int SetDataType(MetaDimension dim, DimensionAttributeList attributes, IDatabase conn)
		{
			Func<string, IDataReader> df = sql => conn.ExecuteReader(sql);
			string systemName = string.Empty, objName = string.Empty, schemaName = string.Empty;
			// BasedOn is split into system, object and schema names. Both object and schema are
			// needed, otherwise the method returns 0 without asking the database.
			MetaDimension.ParseBasedOn(dim, null, ref systemName, ref objName, ref schemaName);
			if (string.IsNullOrEmpty(objName) || string.IsNullOrEmpty(schemaName))
				return 0;
			int count = 0;
			var colInfo = SchemaHelper.Create(df).GetColumnInfo(objName, schemaName);
			foreach (DataColumnInfo ci in colInfo)
			{
				foreach (DimensionAttribute attr in dim.DimensionAttributes)
				{
					// Columns are matched to SqlColumn attributes by exact, case-sensitive
					// equality of Formula and column name. Example: a decimal column "Amount"
					// gives the attribute with Formula "Amount" the type Number and the type
					// Measure.
					if (attr.FormulaType == FormulaType.SqlColumn && attr.Formula == ci.Name)
					{
						if (attributes == null || attributes.Contains(attr))
						{
							attr.DataType = ToDataType(ci.NativeDataType);
							if (IsMeasure(ci.NativeDataType))
								attr.AttributeType = DimensionAttributeType.Measure;
							// Value storage is only set on dimensions that report CanStore.
							if (dim.CanStore)
								attr.StorageType = StorageType.Value;
							count++;
						}
					}
				}
			}
			return count;
		}

		public int SetDynamicDataType(IDatabase conn)
		{
			var count = 0;
			var allDynamicAttributes = new List<DimensionAttribute>();
			var tableNames = new List<string>();
			var colNames = new List<string>();

			MetaDimensions.ForEach(dim =>
			{
				// Dimensions with a DisplayNameQuery are skipped entirely, so their Dynamic
				// attributes stay Dynamic.
				if (!string.IsNullOrEmpty(dim.DisplayNameQuery))
					return;
				var attrs = dim.DimensionAttributes.FindAll(attr => attr.DataType == DataType.Dynamic);
				// The count includes every Dynamic attribute found, including those resolved below
				// by the Measure/Text fallback instead of a database type.
				count += attrs.Count;
				var first = true;
				attrs.ForEach(attr =>
				{
					if (dim.BasedOnType == BasedOnType.SqlTable && attr.FormulaType == FormulaType.SqlColumn)
					{
						allDynamicAttributes.Add(attr);
						// Each table is added once per dimension, while column names are
						// de-duplicated across all tables. This way one GetDataTypes call covers
						// every table.
						if (first)
						{
							first = false;
							tableNames.Add(dim.BasedOn);
						}
						var colName = attr.Formula;
						if (!colNames.Contains(colName))
							colNames.Add(colName);
					}
					else
					{
						// Attributes that cannot be looked up get a fallback right away: Measure
						// becomes Number, anything else becomes Text.
						attr.DataType = attr.AttributeType == DimensionAttributeType.Measure ? DataType.Number : DataType.Text;
					}
				});
			});

			var dict = SchemaHelper.Create(sql => conn.ExecuteReader(sql)).GetDataTypes(tableNames.ToArray(), colNames.ToArray());

			allDynamicAttributes.ForEach(attr =>
			{
				string systemName = null;
				string objName = null;
				string schemaName = null;
				MetaDimension.ParseBasedOn(attr.MetaDimension, null, ref systemName, ref objName, ref schemaName);
				// The result dictionary is keyed by the dotted join of object name, schema name
				// and column built by StringUtils.JoinDotList; a key that is not found falls back
				// the same way as above.
				var colName = StringUtils.JoinDotList(objName, schemaName, attr.Formula);
				string nativeDataType;
				if (dict.TryGetValue(colName, out nativeDataType))
				{
					attr.DataType = ToDataType(nativeDataType);
					if (IsMeasure(nativeDataType))
						attr.AttributeType = DimensionAttributeType.Measure;
				}
				else
				{
					attr.DataType = attr.AttributeType == DimensionAttributeType.Measure ? DataType.Number : DataType.Text;
				}
			});
			return count;
		}

		public int SetDefaultValue(List<MetaDimension> dims, IDatabase conn)
		{
			var count = 0;
			var allDefaultValueAttributes = new List<DimensionAttribute>();
			var tableNames = new List<string>();
			var colNames = new List<string>();

			dims.ForEach(dim =>
			{
				// Only SQL-table dimensions have column defaults to read; any other dimension
				// contributes nothing.
				if (dim.BasedOnType != BasedOnType.SqlTable)
					return;
				var attrs = dim.DimensionAttributes.FindAll(attr => attr.FormulaType == FormulaType.SqlColumn);
				var first = true;
				attrs.ForEach(attr =>
				{
					if (dim.BasedOnType != BasedOnType.SqlTable || attr.FormulaType != FormulaType.SqlColumn)
						return;
					allDefaultValueAttributes.Add(attr);
					if (first)
					{
						first = false;
						tableNames.Add(dim.BasedOn);
					}
					var colName = attr.Formula;
					if (!colNames.Contains(colName))
						colNames.Add(colName);
				});
			});

			var schemaHelper = SchemaHelper.Create(sql => conn.ExecuteReader(sql));
			var dict = schemaHelper.GetColumnDefaultValues(tableNames.ToArray(), colNames.ToArray());
			allDefaultValueAttributes.ForEach(attr =>
			{
				string systemName = null;
				string objName = null;
				string schemaName = null;
				MetaDimension.ParseBasedOn(attr.MetaDimension, null, ref systemName, ref objName, ref schemaName);
				var colName = StringUtils.JoinDotList(objName, schemaName, attr.Formula);
				string defaultVal;
				// Only attributes whose column has a default value are changed and counted.
				if (!dict.TryGetValue(colName, out defaultVal))
					return;

				// Single quotes are passed as the enclosing characters to strip from the database
				// default text before it is stored.
				attr.DefaultValue = StringUtils.RemoveEnclosingCharacters(defaultVal, "'", "'");
				count++;
			});
			return count;
		}


		public int SetPrimaryKeys(MetaDimension dim, IDatabase conn)
		{
			return SetPrimaryKeys(dim, null, conn);
		}

		public int SetPrimaryKeys(MetaDimension dim, DimensionAttributeList attributes, IDatabase conn)
		{
			Func<string, IDataReader> df = sql => conn.ExecuteReader(sql);
			// Unlike SetDataType, this returns 0 at once for any dimension that is not based on an
			// SQL table.
			if (dim.BasedOnType != BasedOnType.SqlTable)
				return 0;

			string systemName = string.Empty, objName = string.Empty, schemaName = string.Empty;
			MetaDimension.ParseBasedOn(dim, null, ref systemName, ref objName, ref schemaName);
			if (string.IsNullOrEmpty(objName) || string.IsNullOrEmpty(schemaName))
				return 0;
			int count = 0;
			var pkNames = SchemaHelper.Create(df).GetPrimaryKeys(objName, schemaName);
			foreach (string pkName in pkNames)
			{
				foreach (DimensionAttribute attr in dim.DimensionAttributes)
				{
					// Key columns are matched to SqlColumn formulas by exact string equality, and
					// each match is counted once per key name.
					if (attr.FormulaType == FormulaType.SqlColumn && attr.Formula == pkName)
					{
						if (attributes == null || attributes.Contains(attr))
						{
							attr.AttributeType = DimensionAttributeType.PrimaryKey;
							count++;
						}
					}
				}
			}
			return count;
		}

		public void SetLookupDisplay(MetaDimension dim, IDatabase conn)
		{
			// Factsets keep their lookup settings untouched.
			if (DimensionType.Factset == dim.DimensionType)
				return;

			var dispNames = new[] {"NAME", "NM", "TEXT", "TXT", "DESCR"};
			DimensionAttribute pka = null;
			DimensionAttribute dspba = null;
			foreach (DimensionAttribute attr in dim.DimensionAttributes)
			{
				// Every attribute, including non-column ones, is first reset to Hidden, so earlier
				// lookup settings are discarded.
				attr.LookupDisplay = (int) LookupDisplay.Hidden;
				if (attr.FormulaType == FormulaType.SqlColumn)
				{
					if (attr.AttributeType == DimensionAttributeType.PrimaryKey)
					{
						// && binds tighter than ||, so a key column is taken if it is the first
						// one found, or if its sequence number is positive and lower than the
						// current one. Example: keys with sequence 3 and then 1 are both visited,
						// and the second replaces the first as pka.
						if (pka == null || attr.SequenceNumber < pka.SequenceNumber && attr.SequenceNumber > 0)
						{
							pka = attr;
							attr.LookupDisplay = (int) LookupDisplay.Key;
						}
					}
				}
			}

			foreach (DimensionAttribute attr in dim.DimensionAttributes)
			{
				// Attribute order decides before name order: the first hidden attribute whose
				// upper-cased formula contains any listed fragment becomes the Name display, and
				// the method returns. Example: "CustomerName" contains NAME and "ACCOUNT_NM"
				// contains NM.
				foreach (string dispName in dispNames)
					if (dspba == null && attr.LookupDisplay == (int) LookupDisplay.Hidden && attr.Formula.ToUpper().Contains(dispName))
					{
						attr.LookupDisplay = (int) LookupDisplay.Name;
						dspba = attr;
						return;
					}
			}
		}

		public MetaModule CreateModule(MetaModule parent)
		{
			var mod = new MetaModule
			{
				Model = this,
				ParentModule = parent
			};
			// Every module goes into AllModules; only modules without a parent also go into
			// RootModules, while the others are added to the parent's SubModules.
			AllModules.Add(mod);
			if (parent == null)
				RootModules.Add(mod);
			else
				parent.SubModules.Add(mod);
			// In a customized model, newly created objects are marked Customized so that they end
			// up in the extracted extension.
			if (ModelType == ModelType.CustomizedModel)
				mod.Customization = Customization.Customized;
			IsModified = true;
			return mod;
		}

		public PropertyChange CreatePropertyChange(MetaBase parent, PropertyChangeType pchType)
		{
			var pch = new PropertyChange(parent, pchType);
			// The name is made unique by appending the change's InternalId to the parent's name,
			// separated by an underscore.
			pch.Name = string.Format("{0}_{1}", parent.Name, pch.InternalId);
			pch.Model = this;
			if (parent.PropertyChanges == null)
				parent.PropertyChanges = new PropertyChangeCollection();
			parent.PropertyChanges.Add(pch);
			if (pchType == PropertyChangeType.Customization && ModelType == ModelType.CustomizedModel)
				pch.Customization = Customization.Customized;
			IsModified = true;
			// Model is assigned twice; the final value is the parent's model, which is the one the
			// change keeps.
			pch.Model = parent.Model;
			return pch;
		}


		public void AssociateOneTemplateWithModule(MetaModule mod, MetaDimension templ, bool isAssociated)
		{
			if (isAssociated)
			{
				// Each membership list is checked and updated on its own, which keeps both sides
				// paired.
				if (!templ.InModules.Contains(mod))
					templ.InModules.Add(mod);
				if (!mod.DimensionTemplates.Contains(templ))
					mod.DimensionTemplates.Add(templ);
			}
			else
			{
				// Removal also checks each list on its own. IsModified is raised even when neither
				// list changed.
				if (templ.InModules.Contains(mod))
					templ.InModules.Remove(mod);
				if (mod.DimensionTemplates.Contains(templ))
					mod.DimensionTemplates.Remove(templ);
			}
			IsModified = true;
		}


		public void AssociateOneDimensionWithModule(MetaModule mod, MetaDimension dim, bool isAssociated)
		{
			if (isAssociated)
			{
				// The inner IsModified fires only on a real membership change, and the one at the
				// end fires on every call. Example: associating a new dimension raises ModifyCount
				// by 2, while repeating the call raises it by 1.
				if (!dim.InModules.Contains(mod))
				{
					dim.InModules.Add(mod);
					IsModified = true;
				}
				mod.MetaDimensions.TryToAdd(dim);
			}
			else
			{
				if (dim.InModules.Contains(mod))
					IsModified = true;
				dim.InModules.Remove(mod);
				mod.MetaDimensions.Remove(dim);
			}
			IsModified = true;
		}

		public void AssociateDimensionsWithModule(MetaModule mod, MetaDimensionList dims, MetaDimensionList templates)
		{
			// Every dimension and template in the model is visited, and any that is not in the
			// passed lists is detached. So the lists define the module's complete membership.
			foreach (MetaDimension dim in MetaDimensions)
				AssociateOneDimensionWithModule(mod, dim, dims.Contains(dim));
			foreach (MetaDimension templ in Templates)
				AssociateOneTemplateWithModule(mod, templ, templates.Contains(templ));
		}


		public MetaDimension CreateDimension(string dimensionName)
		{
			// No name uniqueness check is made here, unlike CreateAttributeTemplate, which calls
			// CheckUniqueName.
			var dim = new MetaDimension
			{
				ParentCollection = MetaDimensions,
				Name = dimensionName,
				Model = this
			};
			MetaDimensions.Add(dim);
			if (ModelType == ModelType.CustomizedModel)
				dim.Customization = Customization.Customized;
			IsModified = true;
			return dim;
		}

		public MetaDimension CreateDimensionTemplate(string dimensionName)
		{
			// Unlike the other Create methods, templates are never marked Customized, even in a
			// customized model.
			var template = new MetaDimension
			{
				Name = dimensionName,
				ParentCollection = Templates,
				Model = this
			};
			Templates.Add(template);
			IsModified = true;
			return template;
		}

		public MetaDimension CreateMiniTableDimension(string dimensionName)
		{
			// Builds a mini-table dimension with two text attributes: Id as primary key (lookup 2,
			// sequence 2) and Name as group (lookup 1, sequence 1), which shows the dimension's
			// name. CheckAgainstDataBase is off because the table is not read from the database.
			MetaDimension dim = CreateDimension(dimensionName);
			dim.BasedOnType = BasedOnType.MiniTable;
			dim.CheckAgainstDataBase = false;
			dim.DimensionType = DimensionType.BaseDimension;
			DimensionAttribute attrId = CreateAttribute(dim, "Id");
			attrId.DataType = DataType.Text;
			attrId.AttributeType = DimensionAttributeType.PrimaryKey;
			attrId.LookupDisplay = 2;
			attrId.SequenceNumber = 2;
			attrId.Formula = "Id";
			attrId.DefaultDisplayName = "Id";
			DimensionAttribute attrName = CreateAttribute(dim, MODULE_NAME);
			attrName.DataType = DataType.Text;
			attrName.AttributeType = DimensionAttributeType.Group;
			attrName.LookupDisplay = 1;
			attrName.SequenceNumber = 1;
			attrName.Formula = MODULE_NAME;
			attrName.DefaultDisplayName = dim.Name;
			return dim;
		}

		public FunctionDefinition CreateFunctionDefinition(string defName)
		{
			var function = new FunctionDefinition
			{
				Name = defName,
				Model = this
			};
			FunctionDefinitions.Add(function);
			if (ModelType == ModelType.CustomizedModel)
				function.Customization = Customization.Customized;
			IsModified = true;
			return function;
		}

		public TermDictionary CreateTermDictionary(string dictName)
		{
			var dict = new TermDictionary
			{
				Name = dictName,
				Model = this
			};
			TermDictionaries.Add(dict);
			if (ModelType == ModelType.CustomizedModel)
				dict.Customization = Customization.Customized;
			IsModified = true;
			return dict;
		}

		public TermDictionaryExtension CreateTermDictionaryExtension(TermDictionary td)
		{
			var tdx = new TermDictionaryExtension();
			// Named after the dictionary plus the extension's InternalId, and given the
			// dictionary's model instead of necessarily this one.
			tdx.Name = string.Format("{0}_{1}", td.Name, tdx.InternalId);
			tdx.Model = td.Model;
			if (td.TermDictionaryExtensions == null)
				td.TermDictionaryExtensions = new TermDictionaryExtensionCollection();
			if (ModelType == ModelType.CustomizedModel)
				tdx.Customization = Customization.Customized;
			td.TermDictionaryExtensions.Add(tdx);
			tdx.TermDictionary = td;
			IsModified = true;
			return tdx;
		}

		public void GeneratePeriodColumns()
		{
			var dim = PeriodDimension;
			if (dim == null)
				return;
			// The period dimension is treated as already generated when it has more than two
			// attributes per function definition. Example: with 3 definitions, a dimension with 7
			// attributes is skipped and one with 4 is extended.
			if (dim.DimensionAttributes.Count > 2 * FunctionDefinitions.Count)
				return;
			// Staging models use a public temp table for the period dimension, other models a
			// local one.
			dim.TemporaryStorage = IsStagingModel ? TemporaryStorage.PublicTempTable : TemporaryStorage.LocalTempTable;
			var defAttr = dim.DefaultAttribute;
			// Each suffix and definition pair adds two hidden column attributes: one typed like
			// the default attribute, and a DateTime one ending in "Date". Example: 2 suffixes and
			// 3 definitions add 12 attributes.
			foreach (string suffix in FunctionDefinition.ColumnSuffixes)
			{
				foreach (FunctionDefinition def in FunctionDefinitions)
				{
					dim.DimensionAttributes.Add(new DimensionAttribute
					{
						Name = def.Name + suffix,
						MetaDimension = dim,
						DataType = defAttr.DataType,
						AttributeType = DimensionAttributeType.Group,
						LookupDisplay = (int) LookupDisplay.Invisible,
						Visibility = Visibility.Never,
						Model = this,
						ParentCollection = dim.DimensionAttributes,
						FormulaType = FormulaType.SqlColumn,
						Formula = def.Name + suffix,
					});
					dim.DimensionAttributes.Add(new DimensionAttribute
					{
						Name = def.Name + suffix + "Date",
						MetaDimension = dim,
						DataType = DataType.DateTime,
						AttributeType = DimensionAttributeType.Group,
						LookupDisplay = (int) LookupDisplay.Invisible,
						Visibility = Visibility.Never,
						Model = this,
						ParentCollection = dim.DimensionAttributes,
						FormulaType = FormulaType.SqlColumn,
						Formula = def.Name + suffix + "Date",
					});
				}
			}
		}

		public void GenerateCombinedDimensions()
		{
			// The second loop below starts only after this one has finished, so every combined
			// dimension already has its own attributes and links before any cross-link is created.
			foreach (var dim in MetaDimensions.Where(d => d.BasedOnType == BasedOnType.CombinedDimensions))
			{
				dim.CheckAgainstDataBase = false;
				dim.CreateCombinedDimensionAttributes();
				dim.CreateCombinedDimensionLinks();
			}

			// Now create the links between combined dimensions
			foreach (var dim in MetaDimensions.Where(d => d.BasedOnType == BasedOnType.CombinedDimensions))
				dim.CreateLinksToOtherCombinedDimensions();
		}

		public MetaDimension CreateDimensionAndAttributes(IDatabase conn, DimensionType dimensionType, string dimensionName, string basedOn, string[] columnNames,
			TemporaryStorage tempStorage, BasedOnType dimType, bool setSequenceNumbers)
		{
			// Creating a dimension marks the model modified, and each CreateAttribute call below
			// does so again.
			MetaDimension dim = CreateDimension(dimensionName);
			if (dim == null)
				return null;

			dim.DimensionType = dimensionType;
			dim.TemporaryStorage = tempStorage;
			dim.BasedOnType = dimType;
			dim.BasedOn = basedOn;

			foreach (string colName in columnNames)
			{
				DimensionAttribute attr = CreateAttribute(dim, colName);
				if (attr != null)
				{
					attr.Formula = colName;
					attr.FormulaType = FormulaType.SqlColumn;
				}
			}

			// Key detection runs before SetLookupDisplay, which chooses its Key attribute by
			// AttributeType PrimaryKey. SetDataType runs after both and sets any measure-typed
			// column to Measure, so a decimal key column ends up as Measure.
			SetPrimaryKeys(dim, conn);
			SetLookupDisplay(dim, conn);
			SetDataType(dim, conn);
			var dims = new List<MetaDimension> {dim};
			SetDefaultValue(dims, conn);

			// The dimension collection and the new dimension's attributes are sorted after
			// insertion.
			MetaDimensions.Sort();
			dim.DimensionAttributes.Sort();

			return dim;
		}

		public void ExpandTemplates(string companyName, FreeDimensionInfo[] freeDims, bool ignoreAutoConditions)
		{
			// First all dimension templates are expanded for every free dimension, then attribute
			// and link templates are applied to non-free dimensions.
			foreach (FreeDimensionInfo fdInfo in freeDims)
				ExpandDimensionTemplates(companyName, fdInfo, ignoreAutoConditions);

			foreach (FreeDimensionInfo fdInfo in freeDims)
				ExpandTemplates(companyName, fdInfo);

			// A forced Fixup runs only when there was at least one free dimension; with an empty
			// array nothing is expanded and nothing is fixed up.
			if (freeDims.Any())
			{
				Fixup(true);
			}
		}

		public void GlobalReplace(IStringReplacer globalReplacer, bool ignoreAutoConditions)
		{
			// Fields are written directly, bypassing the setters, so these replacements do not
			// raise IsModified.
			description = globalReplacer.Replace(Description);
			requiredObjectsQuery = globalReplacer.Replace(requiredObjectsQuery);
			MetaDimensions.ForEach(dim =>
			{
				if (ignoreAutoConditions)
				{
					// The quoted company placeholder is changed to * before the replacer runs, so
					// it is never given the company name. Example: "Company =
					// '{DataSource.Company}'" becomes "Company = *".
					dim.AutoCondition = dim.AutoCondition.Replace("'{DataSource.Company}'", "*");
				}
				dim.Replace(globalReplacer);
				dim.DimensionAttributes.ForEach(attr => { attr.Replace(globalReplacer); });
				dim.Links.ForEach(lnk => { lnk.Replace(globalReplacer); });
			});
			AllModules.ForEach(mod => { mod.Replace(globalReplacer); });
		}

		void ExpandDimensionTemplates(string companyName, FreeDimensionInfo fdInfo, bool ignoreAutoConditions)
		{
			NameValueItemReplacer itemsReplacer = CreateReplacer(companyName, fdInfo);

			foreach (MetaDimension templ in Templates)
			{
				// Templates with a ConfigName apply only to the free dimension with that
				// ConfigName; templates without one apply to all.
				if (!string.IsNullOrEmpty(templ.ConfigName) && templ.ConfigName != fdInfo.ConfigName)
					continue;

				// Expand adds a new dimension to MetaDimensions, and the template's attributes and
				// links are then expanded onto that new dimension.
				MetaDimension dim = templ.Expand(MetaDimensions, itemsReplacer, fdInfo, ignoreAutoConditions);
				foreach (DimensionAttribute attr in templ.DimensionAttributes)
					attr.Expand(dim, dim.DimensionAttributes, itemsReplacer, fdInfo);
				foreach (Link lnk in templ.Links)
					lnk.Expand(dim, itemsReplacer);
			}
		}

		void ExpandTemplates(string companyName, FreeDimensionInfo fdInfo)
		{
			NameValueItemReplacer itemsReplacer = CreateReplacer(companyName, fdInfo);
			// Free dimensions are skipped here; their templates were already expanded in
			// ExpandDimensionTemplates.
			foreach (MetaDimension dim in MetaDimensions.Where(d => d.DimensionType != DimensionType.FreeDimension))
			{
				foreach (DimensionAttribute attr in dim.AttributeTemplates)
					if (string.IsNullOrEmpty(attr.ConfigName) || attr.ConfigName == fdInfo.ConfigName)
						attr.Expand(dim, dim.DimensionAttributes, itemsReplacer, fdInfo);
				foreach (Link lnk in dim.LinkTemplates)
					if (string.IsNullOrEmpty(lnk.ConfigName) || lnk.ConfigName == fdInfo.ConfigName)
						lnk.Expand(dim, itemsReplacer);
			}
		}

		private NameValueItemReplacer CreateReplacer(string companyName, FreeDimensionInfo fdInfo)
		{
			// Seven placeholders: six come from the free dimension info, and "DataSource.Company"
			// comes from the company name.
			return new NameValueItemReplacer(new[]
			{
				new NameValueItem("Index", fdInfo.Index),
				new NameValueItem("Id", fdInfo.Id),
				new NameValueItem("Code", fdInfo.Code),
				new NameValueItem(MODULE_NAME, fdInfo.Name),
				new NameValueItem("ConfigName", fdInfo.ConfigName),
				new NameValueItem("LookupTable", fdInfo.LookupTable),
				new NameValueItem("DataSource.Company", companyName)
			});
		}

		public DimensionAttribute CreateAttribute(MetaDimension dim, string attributeName, DimensionAttribute copyFrom=null)
		{
			if (dim == null)
				return null;


			// With copyFrom, the copy constructor clones that attribute; the name is set again
			// below in both cases, so attributeName always wins.
			var attr = copyFrom == null ? new DimensionAttribute() : new DimensionAttribute(copyFrom) {Name = attributeName};
			attr.ParentCollection = dim.DimensionAttributes;
			attr.Name = attributeName;
			attr.MetaDimension = dim;
			attr.Model = this;
			dim.DimensionAttributes.Add(attr);
			if (ModelType == ModelType.CustomizedModel)
				attr.Customization = Customization.Customized;
			IsModified = true;
			return attr;
		}

		public DimensionAttribute CreateAttributeTemplate(MetaDimension dim, string attributeName)
		{
			if (dim == null)
				return null;
			var attr = new DimensionAttribute
			{
				ParentCollection = dim.AttributeTemplates,
				Name = dim.AttributeTemplates.CheckUniqueName(attributeName),
				MetaDimension = dim,
				Model = this
			};
			dim.AttributeTemplates.Add(attr);
			if (ModelType == ModelType.CustomizedModel)
				attr.Customization = Customization.Customized;
			IsModified = true;
			return attr;
		}

		public Link CreateLink(MetaDimension from, string toDim)
		{
			MetaDimension to = FindDimension(toDim);
			// An empty target name is allowed and gives a link with no target; a non-empty name
			// that is not found gives null.
			if (!string.IsNullOrEmpty(toDim) && to == null)
				return null;
			return CreateLink(from, to);
		}

		public Link CreateLink(MetaDimension from, MetaDimension to)
		{
			if (from == null)
				return null;
			var lnk = new Link
			{
				FromDimension = from,
				ToDimension = to
			};
			// The link is registered in the source's Links and, when a target exists, in the
			// target's ReverseLinks, which the connectivity searches walk.
			from.Links.Add(lnk);
			if (to != null)
				to.ReverseLinks.TryToAdd(lnk);
			lnk.ParentCollection = from.Links;
			lnk.Model = this;
			if (ModelType == ModelType.CustomizedModel)
				lnk.Customization = Customization.Customized;
			IsModified = true;
			return lnk;
		}

		public Link CreateLink(MetaDimension fromDimension, MetaDimension toDimension, string[] attrNames)
		{
			// An empty name array or a missing dimension gives null.
			if (attrNames.GetLength(0) <= 0 || fromDimension == null || toDimension == null)
				return null;
			var toDimPK = true;
			foreach (string attrName in attrNames)
			{
				if (!toDimension.IsPrimaryKey(attrName))
				{
					toDimPK = false;
					break;
				}
			}

			if (!toDimPK)
			{
				foreach (string attrName in attrNames)
				{
					if (!fromDimension.IsPrimaryKey(attrName))
						break;
				}
			}

			// If every name is a primary key of toDimension, the link goes from fromDimension to
			// it; otherwise the direction is reversed.
			Link lnk = toDimPK ? CreateLink(fromDimension, toDimension.Name) : CreateLink(toDimension, fromDimension.Name);
			if (lnk == null)
				return null;
			var rql = new StringBuilder();
			foreach (string attrName in attrNames)
			{
				if (rql.Length > 0)
					rql.Append(" AND ");
				// The formula always puts fromDimension on the left, whatever the link direction,
				// and the names are not bracketed. Example: names {"CompanyId","AccountNo"} give
				// "A.CompanyId = B.CompanyId AND A.AccountNo = B.AccountNo".
				rql.Append(string.Format("{0}.{1} = {2}.{1}", fromDimension.Name, attrName, toDimension.Name));
			}
			lnk.Formula = rql.ToString();
			return lnk;
		}

		public Link CreateLinkTemplate(MetaDimension from, string toDim)
		{
			MetaDimension to = FindDimension(toDim);
			// The found dimension is used only to reject unknown names; the template's ToDimension
			// and Model are left unset here.
			if (from == null || !string.IsNullOrEmpty(toDim) && to == null)
				return null;
			var lnk = new Link
			{
				FromDimension = from
			};
			from.LinkTemplates.Add(lnk);
			lnk.ParentCollection = from.LinkTemplates;
			if (ModelType == ModelType.CustomizedModel)
				lnk.Customization = Customization.Customized;
			IsModified = true;
			return lnk;
		}


		public MetaModule FindMetaModule(string moduleName)
		{
			// Looks in AllModules, so submodules are found too, but only after Fixup or
			// CreateModule has filled the list.
			if (!AllModules.Contains(moduleName))
				return null;
			return AllModules[moduleName];
		}

		public MetaDimension FindDimension(string dimensionName)
		{
			return MetaDimensions.TryToGet(dimensionName);
		}

		public MetaDimension FindDimensionTemplate(string templateName)
		{
			return Templates.TryToGet(templateName);
		}

		public TermDictionary FindTermDictionary(string dictName)
		{
			if (string.IsNullOrEmpty(dictName))
				return null;
			// An exact name match comes first. Otherwise spaces are removed on both sides and the
			// names are compared case-insensitively. Example: "english(us)" finds "English (US)".
			return TermDictionaries.Contains(dictName)
				? TermDictionaries[dictName]
				: TermDictionaries.Find(td => string.Equals(td.Name.Replace(" ", ""), dictName.Replace(" ", ""), StringComparison.OrdinalIgnoreCase));
		}

		public FunctionDefinition FindFunctionDefinition(string defName)
		{
			if (string.IsNullOrEmpty(defName))
				return null;
			return FunctionDefinitions.Contains(defName) ? FunctionDefinitions[defName] : null;
		}

		public DimensionAttribute FindAttribute(string dimensionName, string attributeName)
		{
			return FindDimension(dimensionName)?.DimensionAttributes.TryToGet(attributeName);
		}

		public DimensionAttribute FindAttribute(string attributeReference)
		{
			// Needs exactly two dot-separated parts, and trims spaces and brackets from each.
			// Example: "[Customer].[Name]" looks up dimension Customer, attribute Name; a name
			// containing a dot yields three parts and null.
			string[] attrNames = attributeReference.Split('.');
			return attrNames.GetLength(0) != 2
				? null
				: FindAttribute(attrNames[0].TrimStart(' ', '[').TrimEnd(' ', ']'), attrNames[1].TrimStart(' ', '[').TrimEnd(' ', ']'));
		}

		public DimensionAttribute FindAttributeTemplate(string dimensionName, string attributeName)
		{
			// Falls back to the dimension templates when no real dimension has that name.
			MetaDimension dim = FindDimension(dimensionName) ?? FindDimensionTemplate(dimensionName);
			return dim?.AttributeTemplates.TryToGet(attributeName);
		}

		public DimensionAttribute FindAttributeTemplate(string longName)
		{
			string[] names = StringUtils.SplitDotList(longName);
			return names.GetLength(0) != 2 ? null : FindAttributeTemplate(names[0], names[1]);
		}

		public DimensionAttribute FindExtendedAttribute(string dimensionName, string attributeName)
		{
			MetaDimension dim = FindDimension(dimensionName);
			if (dim == null)
				return null;
			// The dimension's own attribute wins. Otherwise the targets of its default links are
			// searched, and the attribute is returned only when exactly one target has it.
			// Example: if Customer and Vendor both have "City", the result is null.
			DimensionAttribute dimAttr = dim.DimensionAttributes.Contains(attributeName) ? dim.DimensionAttributes[attributeName] : null;
			if (dimAttr != null)
				return dimAttr;
			IEnumerable<Link> lnks = dim.Links.Where(l => l.IsDefaultLink);
			foreach (Link lnk in lnks)
			{
				MetaDimension extDim = lnk.ToDimension;
				if (extDim == null || !extDim.DimensionAttributes.Contains(attributeName))
					continue;
				if (dimAttr == null)
					dimAttr = extDim.DimensionAttributes[attributeName];
				else
					return null; // uncertain if attribute is extended
			}
			return dimAttr;
		}


		public Link FindLinkByName(string dimensionName, string linkName)
		{
			Link lnk = null;
			MetaDimension dim = FindDimension(dimensionName);
			if (dim != null && !string.IsNullOrEmpty(linkName))
				lnk = dim.FindLink(linkName);
			return lnk;
		}

		public Link FindLinkTemplateByName(string dimensionName, string linkName)
		{
			Link lnk = null;
			MetaDimension dim = FindDimension(dimensionName);
			if (dim != null && !string.IsNullOrEmpty(linkName))
				lnk = dim.FindLinkTemplate(linkName);
			return lnk;
		}

		public Link FindLinkTemplate(string dimensionName, string linkName)
		{
			MetaDimension dim = FindDimension(dimensionName) ?? FindDimensionTemplate(dimensionName);
			return dim?.LinkTemplates.TryToGet(linkName);
		}

		public Link FindLinkTemplate(string longName)
		{
			string[] names = StringUtils.SplitDotList(longName);
			return names.GetLength(0) != 2 ? null : FindLinkTemplate(names[0], names[1]);
		}

		public Link FindDefaultLink(MetaDimension dim1, MetaDimension dim2, bool useMasterDetailPeriodLink)
		{
			Link lnk = null;
			if (dim1 != null && dim2 != null)
				lnk = dim1.FindDefaultLink(dim2);
			return lnk;
		}

		public Link FindDefaultLink(MetaDimension dim1, MetaDimension dim2)
		{
			return FindDefaultLink(dim1, dim2, false);
		}

		public Link FindAnyDefaultLink(MetaDimension dim1, MetaDimension dim2, bool useMasterDetailPeriodLink)
		{
			Link lnk = null;
			if (dim1 != null && dim2 != null)
				lnk = dim1.FindDefaultLink(dim2) ?? dim2.FindDefaultLink(dim1);
			return lnk;
		}

		public Link FindAnyDefaultLink(MetaDimension dim1, MetaDimension dim2)
		{
			return FindAnyDefaultLink(dim1, dim2, false);
		}


		public bool AreDirectlyConnected(MetaDimension dim1, MetaDimension dim2)
		{
			// A missing dimension counts as connected, so callers do not treat nulls as a break.
			if (dim1 == null || dim2 == null)
				return true;

			// Only default links count, in either direction, and only over one hop.
			return dim1.Links.Any(lnk => lnk.IsDefaultLink && lnk.ToDimension == dim2)
			       || dim2.Links.Any(lnk => lnk.IsDefaultLink && lnk.ToDimension == dim1);
		}

		public bool AreConnected(MetaDimension dim1, MetaDimension dim2)
		{
			// Key is built in argument order from InternalIds; results depend on
			// LinkOnlyOneDirection and linkOnlyViaFactset, but only IsModified clears the cache.
			var key = $"{dim1.InternalId}_{dim2.InternalId}";
			if (_areConnectedCache.TryGetValue(key, out var areConnected))
				return areConnected;

			if (dim1 == dim2) // Speed up
				areConnected = true;
			else 
				areConnected = LinkOnlyOneDirection ? AreConnected2(dim1, dim2) : AreConnected1(dim1, dim2);

			_areConnectedCache.TryAdd(key, areConnected);
			return areConnected;
		}

		bool AreConnected1(MetaDimension dim1, MetaDimension dim2)
		{
			// Breadth-first search of up to four hops that follows links and reverse links
			// together. The target is reached if it appears on any link during the rounds.
			// Example: A→F and B→F give true in round two through F's reverse link.
			var dimList1 = new MetaDimensionList {dim1};
			for (int cnt = 1; cnt <= 4; cnt++)
			{
				var dimList2 = new MetaDimensionList();
				foreach (MetaDimension d in dimList1)
				{
					foreach (Link lnk in d.Links)
					{
						MetaDimension todim = lnk.ToDimension;
						bool f = todim.DimensionType == DimensionType.Factset;
						if (todim == dim2)
							return true;
						// This is true for every non-factset. A factset is only expanded further
						// when linkOnlyViaFactset is false.
						if (!linkOnlyViaFactset & f || !f)
							dimList2.TryToAdd(todim);
					}
					foreach (Link lnk in d.ReverseLinks)
					{
						MetaDimension fromdim = lnk.FromDimension;
						bool f = fromdim.DimensionType == DimensionType.Factset;
						if (fromdim == dim2)
							return true;
						if (!linkOnlyViaFactset & f || !f)
							dimList2.TryToAdd(fromdim);
					}
				}
				dimList1 = dimList2;
			}
			return false;
		}

		bool AreConnected2(MetaDimension dim1, MetaDimension dim2)
		{
			// Two separate searches of up to four rounds: first only forward along Links, then
			// only backward along ReverseLinks, so one path never mixes directions. Example: with
			// A→B and C→B, A and C are not connected. dimList2 is never cleared between rounds, so
			// it keeps everything reached so far.
			var dimList1 = new MetaDimensionList {dim1};
			var dimList2 = new MetaDimensionList();
			for (int cnt = 1; cnt <= 4; cnt++)
			{
				foreach (MetaDimension dim in dimList1)
				{
					MetaDimensions.ForEach(d => d.SetValid());
					foreach (Link lnk in dim.Links)
					{
						MetaDimension tmpdim = lnk.ToDimension;
						if (tmpdim == dim2)
							return true;
						dimList2.TryToAdd(tmpdim);
					}
				}
				dimList1 = dimList2.Clone();
			}
			// Restarts from dim1 for the backward pass.
			dimList1.Clear();
			dimList1.Add(dim1);
			dimList2.Clear();
			for (int cnt = 1; cnt <= 4; cnt++)
			{
				foreach (MetaDimension dim in dimList1)
				{
					foreach (Link lnk in dim.ReverseLinks)
					{
						MetaDimension tmpdim = lnk.FromDimension;
						if (tmpdim == dim2)
							return true;
						dimList2.TryToAdd(tmpdim);
					}
				}
				dimList1 = dimList2.Clone();
			}
			return false;
		}

		public int SetAttributeVisibility(string[] attrNames, Visibility vis)
		{
			// Counts only attributes whose visibility actually changed, across every dimension
			// that has that attribute name.
			int setCount = 0;
			foreach (MetaDimension dim in MetaDimensions)
			{
				foreach (string attrName in attrNames)
				{
					if (dim.DimensionAttributes.Contains(attrName))
					{
						DimensionAttribute attr = dim.DimensionAttributes[attrName];
						if (attr.Visibility != vis)
						{
							attr.Visibility = vis;
							setCount++;
						}
					}
				}
			}
			return setCount;
		}

		public override void SetValid()
		{
			base.SetValid();
			// Only root modules are marked here; templates and dimensions are marked along with
			// the base.
			MetaDimensions.ForEach(d => d.SetValid());
			Templates.ForEach(t => t.SetValid());
			RootModules.ForEach(m => m.SetValid());
		}

		public void SortByName()
		{
			// The flag is saved and restored so that sorting does not count as an edit. The setter
			// still runs, so caches are cleared and ModifyCount becomes previous+1 if the model
			// was modified, or 0 if it was not.
			bool modified = IsModified;
			AllModules.SortByName();
			RootModules.SortByName();
			MetaDimensions.SortByName();
			Templates.SortByName();
			foreach (MetaDimension dim in MetaDimensions)
			{
				dim.AttributeTemplates.SortByName();
				dim.DimensionAttributes.SortByName();
				foreach (DimensionAttribute attr in dim.DimensionAttributes)
				{
					attr.PropertyChanges?.SortByName();
				}
				dim.LinkTemplates.SortByName();
				dim.Links.SortByName();
				foreach (Link lnk in dim.Links)
				{
					lnk.PropertyChanges?.SortByName();
				}
				dim.PropertyChanges?.SortByName();
			}
			FunctionDefinitions.SortByName();
			TermDictionaries.SortByName();
			PropertyChanges?.SortByName();
			IsModified = modified;
		}

		public MetaModel Encrypt(string encryptionKey)
		{
			// Encrypting an already encrypted model returns the same instance.
			if (IsEncrypted)
				return this;
			using (var plain = new MemoryStream())
			using (var encrypted = new MemoryStream())
			{
				XmlUtils.Serialize(this, plain);
				plain.Position = 0;
				Crypto.Encrypt(plain, encrypted, encryptionKey, true);
				// MemoryStream.ToArray still works after Close, so the encrypted bytes can be read
				// below.
				encrypted.Close();
				// Only Version and ChangeLog are carried over next to the encrypted data, because
				// they are XmlIgnore on the inner model.
				return new EncryptedMetaModel
				{
					Version = Version,
					ChangeLog = ChangeLog,
					Data = encrypted.ToArray()
				};
			}
		}

		public virtual MetaModel Decrypt(string password)
		{
			// The base implementation returns a plain model unchanged, and null for an instance
			// that reports IsEncrypted.
			if (IsEncrypted)
				return null;

			return this;
		}

		public void RemoveInvalidObjects()
		{
			// All loops run backwards so that RemoveAt never shifts an index not yet visited.
			for (int i = RootModules.Count - 1; i >= 0; i--)
			{
				MetaModule mod = RootModules[i];
				// A valid module keeps itself but drops invalid dimensions from its list. An
				// invalid module is detached from its dimensions and removed from both module
				// lists. Only root modules are visited.
				if (mod.IsValidOrNotChecked)
				{
					for (int j = mod.MetaDimensions.Count - 1; j >= 0; j--)
						if (!mod.MetaDimensions[j].IsValidOrNotChecked)
							mod.MetaDimensions.RemoveAt(j);
				}
				if (!mod.IsValidOrNotChecked)
				{
					foreach (MetaDimension dim in mod.MetaDimensions)
						dim.InModules.Remove(mod);
					RootModules.RemoveAt(i);
					AllModules.Remove(mod);
				}
			}

			for (int i = MetaDimensions.Count - 1; i >= 0; i--)
			{
				MetaDimension dim = MetaDimensions[i];
				if (!dim.IsValidOrNotChecked)
				{
					// Before an invalid dimension goes, its incoming links are removed from valid
					// source dimensions, and its outgoing links are removed from the targets'
					// ReverseLinks by source name.
					foreach (Link lnk in dim.ReverseLinks)
						if (lnk.FromDimension.IsValidOrNotChecked)
							lnk.FromDimension.Links.Remove(lnk);
					foreach (Link lnk in dim.Links)
						lnk.ToDimension?.ReverseLinks?.RemoveAll(l => l.FromName == dim.Name);

					MetaDimensions.RemoveAt(i);
				}
			}

			// Check for invalid attributes
			foreach (MetaDimension dim in MetaDimensions.FindAll(md => md.IsValid))
			{
				for (int i = dim.DimensionAttributes.Count - 1; i >= 0; i--)
					if (!dim.DimensionAttributes[i].IsValidOrNotChecked)
						dim.DimensionAttributes.RemoveAt(i);
				for (int i = dim.Links.Count - 1; i >= 0; i--)
				{
					Link lnk = dim.Links[i];
					if (!lnk.IsValidOrNotChecked)
					{
						dim.Links.RemoveAt(i);
						// Removing a link also removes its reverse entry, so Links and
						// ReverseLinks stay in pairs.
						lnk.ToDimension?.ReverseLinks.Remove(lnk);
					}
				}
			}
		}

		private static IEnumerable<string> GetExtensionDimensions(MetaDimension dim)
		{
			// Takes the text before the first dot of each RQL formula, without duplicates.
			// Example: "Customer.Name" gives "Customer"; a formula without a dot gives the whole
			// formula.
			return dim.DimensionAttributes.Where(a => a.FormulaType == FormulaType.Rql).Select(a => a.Formula.Split('.')[0]).Distinct();
		}

		public void Fixup(bool force = false)
		{
			if (fixupDone && !force)
				return;
			// Goes through the setter, so it may raise IsModified. A newline followed by four
			// spaces or by a tab becomes a bare newline, and an empty log becomes null. Example:
			// "v1\n    fixed" becomes "v1\nfixed".
			ChangeLog = string.IsNullOrEmpty(ChangeLog) ? null : ChangeLog.Replace("\n    ", "\n").Replace("\n\t", "\n");
			// Set before the work, so a nested call to Fixup during the child fixups returns
			// early.
			fixupDone = true;
			// AllModules is XmlIgnore and is emptied before the module fixups run.
			AllModules.Clear();
			RootModules.ForEach(mod => mod.Fixup(this));
			MetaDimensions.ForEach(dim =>
			{
				dim.Fixup(this, MetaDimensions);
				foreach (string dimName in GetExtensionDimensions(dim))
					ExtensionDimensions.Add(dimName);
			});
			Templates.ForEach(dim => dim.Fixup(this, Templates));
			FunctionDefinitions.ForEach(def => def.Fixup(this, FunctionDefinitions));
			TermDictionaries.ForEach(dict => dict.Fixup(this, TermDictionaries));
			if (PropertyChanges != null)
			{
				// An empty property change list becomes null, matching the null checks used
				// elsewhere for PropertyChanges.
				if (PropertyChanges.Count == 0)
					PropertyChanges = null;
				else
					PropertyChanges.ForEach(pchg => pchg.Fixup(this, this));
			}
			SetValid();
		}

		public void RemoveTemplates()
		{
			// Clears model templates, attribute and link templates on each dimension, and module
			// template lists, so no dangling references remain.
			Templates.Clear();
			foreach (MetaDimension dim in MetaDimensions)
			{
				dim.AttributeTemplates.Clear();
				dim.LinkTemplates.Clear();
			}
			AllModules.ForEach(mod => mod.DimensionTemplates.Clear());
		}

		public void ApplyDictionaryExtensions(bool customizedOnly, bool remove)
		{
			TermDictionaries.ForEach(td => td.ApplyDictionaryExtensions(customizedOnly, remove));
		}

		public MetaDimension AddModuleDimension(ILinkChecker linkChecker)
		{
			// Runs only once per model: an existing module dimension is returned as it is.
			MetaDimension modDim = FindDimension(MODULE_DIMENSION);
			if (modDim != null)
				return modDim;
			modDim = CreateDimension(MODULE_DIMENSION);
			modDim.BasedOnType = BasedOnType.MiniTable;
			modDim.DefaultDisplayName = MODULE_DISPLAYNAME;
			modDim.DimensionType = DimensionType.BaseDimension;
			modDim.CheckAgainstDataBase = false;
			// The mini-table text is "name=display" per module, joined by commas, with the name
			// used when there is no display name. Example: Sales with display "Sales Reporting"
			// and Budget without one give "Sales=Sales Reporting,Budget=Budget".
			var modStr = AllModules.Select(mod => mod.Name + "=" + (string.IsNullOrEmpty(mod.DefaultDisplayName) ? mod.Name : mod.DefaultDisplayName));
			modDim.BasedOn = modDim.DefaultMiniTable = string.Join(",", modStr);

			// The Name key reads column "Id" and Description reads column "Name", so the key shows
			// the module id and the description shows the display part.
			DimensionAttribute attrName = CreateAttribute(modDim, MODULE_NAME);
			attrName.AttributeType = DimensionAttributeType.PrimaryKey;
			attrName.DataType = DataType.Text;
			attrName.Visibility = Visibility.Always;
			attrName.FormulaType = FormulaType.SqlColumn;
			attrName.Formula = "Id";
			attrName.DefaultDisplayName = "Module";
			attrName.LookupDisplay = 1;

			DimensionAttribute attrDescr = CreateAttribute(modDim, MODULE_DESCR);
			attrDescr.AttributeType = DimensionAttributeType.Group;
			attrDescr.DataType = DataType.Text;
			attrDescr.Visibility = Visibility.Always;
			attrDescr.FormulaType = FormulaType.SqlColumn;
			attrDescr.Formula = MODULE_NAME;
			attrDescr.LookupDisplay = 2;

			var factsetDims = GetDimensions(DimensionType.Factset);
			var factsetDimsVirtMod = new MetaDimensionList();
			foreach (MetaModule mod in AllModules)
			{
				if (mod.Name != ACCESS_MANAGEMENT_NAME)
					factsetDimsVirtMod.AddRange(mod.MetaDimensions);
				AddTermsForModuleDimension(modDim, mod);
			}
			foreach (MetaDimension factset in factsetDims)
			{
				bool added = false;
				MetaModule mod = factset.ParentModule;
				// A factset without its own module takes the module of another connected factset
				// that has one and that already carries a Name attribute. Only the first such
				// match adds the attribute, because later calls find it in place and return false.
				if (mod == null)
				{
					foreach (MetaDimension dim in factsetDims.Where(i => factset != i))
					{
						mod = dim.ParentModule;
						if (mod == null)
							continue;
						if (FindAttribute(dim.Name, MODULE_NAME) == null)
							continue;
						if (!AreConnected(factset, dim))
							continue;
						added |= AddVirtualModuleAttribute(factset, mod);
					}
				}
				else
				{
					added = AddVirtualModuleAttribute(factset, mod);
				}
				// The link is added only when the attribute was created here, so an earlier run
				// does not produce duplicate links.
				if (added)
					AddVirtualLink(factset, linkChecker);
			}
			return modDim;
		}

		void AddTermsForModuleDimension(MetaDimension dimModules, MetaModule mod)
		{
			foreach (TermDictionary td in Model.TermDictionaries)
			{
				// Copies each dictionary's "<module>.ME" term to the matching mini-table term of
				// the module dimension, and skips dictionaries where it is empty.
				string termRef = mod.Name.Trim() + ".ME";
				string value = td.GetValue(termRef);
				if (string.IsNullOrEmpty(value))
					continue;
				string miniTableTermRef = TermDictionaryHelper.GetMiniTableTermRef(dimModules.Name, termRef);
				td.SetValue(miniTableTermRef, value, false);
			}
		}

		public void PrepareAccessManagementModule()
		{
			// ChangeMode is saved here and restored at the end, leaving it as it was on entry.
			ChangeMode oldChangeMode = ChangeMode;
			accessManagementModule = FindMetaModule(ACCESS_MANAGEMENT_NAME) ?? CreateModule(null);
			accessManagementModule.Model = this;
			accessManagementModule.Name = ACCESS_MANAGEMENT_NAME;
			accessManagementModule.DefaultDisplayName = ACCESS_MANAGEMENT_DISPLAYNAME;

			var dimModules = FindDimension(MODULE_DIMENSION_NAME) ?? CreateDimension(MODULE_DIMENSION_NAME);
			dimModules.DefaultDisplayName = MODULE_DIMENSION_DISPLAYNAME;
			dimModules.CheckAgainstDataBase = false;
			// Sequence numbers 1 and 2 put Modules before the lookup dimension.
			dimModules.SequenceNumber = 1;
			AssociateOneDimensionWithModule(accessManagementModule, dimModules, true);

			var dimLookups = FindDimension(LOOKUP_DIMENSION_NAME) ?? CreateDimension(LOOKUP_DIMENSION_NAME);
			dimLookups.DefaultDisplayName = LOOKUP_DIMENSION_DISPLAYNAME;
			dimLookups.CheckAgainstDataBase = false;
			dimLookups.SequenceNumber = 2;
			AssociateOneDimensionWithModule(accessManagementModule, dimLookups, true);

			ChangeMode = oldChangeMode;
		}

		public void CreateAccessManagementModule(IMetaValidator validator)
		{
			// Prepares the module if needed. Once populated, later calls do nothing, so lookup
			// attributes are added only once.
			if (accessManagementModule == null)
				PrepareAccessManagementModule();
			if (accessManagementModulePopulated)
				return;
			MetaDimension dimModules = FindDimension(MODULE_DIMENSION_NAME);
			MetaDimension dimLookups = FindDimension(LOOKUP_DIMENSION_NAME);
			foreach (MetaDimension dim in MetaDimensions)
			{
				// Factsets, extension dimensions, empty dimensions and the two access management
				// dimensions themselves are left out.
				if (dim.DimensionType != DimensionType.Factset && !ExtensionDimensions.Contains(dim.Name)
				                                               && dim != dimLookups && dim != dimModules && dim.DimensionAttributes.Count > 0)
				{
					MetaDimension adm = dim.Name == MODULE_DIMENSION ? dimModules : dimLookups;
					// Falls back to the first attribute when the dimension has no main primary
					// key.
					DimensionAttribute pk = dim.MainPrimaryKey ?? dim.DimensionAttributes[0];
					DimensionAttribute attr = CreateAttribute(adm, dim.Name);
					attr.AttributeType = DimensionAttributeType.ForeignKey;
					attr.DefaultDisplayName = dim.DefaultDisplayName;
					attr.DataType = pk.DataType;
					attr.FormulaType = FormulaType.SqlExpression;
					attr.Formula = "1";
					attr.LookupDisplay = 1;
					Link lnk = CreateLink(adm, dim);
					lnk.Name = dim.Name;
					lnk.DefaultDisplayName = dim.DefaultDisplayName;
					lnk.IsDefaultLink = true;
					// Builds a bracketed equality on the key. Example: dimension Customer with key
					// CustomerId gives "[LookupDimensions].[Customer] = [Customer].[CustomerId]".
					lnk.Formula = "[" + adm.Name + "].[" + attr.Name + "] = [" + dim.Name + "].[" + pk.Name + "]";
					lnk.SetTermRef(dim.TermRef);
					validator.CheckLink(lnk);
				}
			}
			accessManagementModulePopulated = true;
		}

		private bool AddVirtualModuleAttribute(MetaDimension factset, MetaModule mod)
		{
			// Returns false when the attribute already exists, which tells AddModuleDimension not
			// to add the link again.
			if (FindAttribute(factset.Name, MODULE_FK_NAME) != null)
				return false;
			DimensionAttribute attrModName = CreateAttribute(factset, MODULE_FK_NAME);
			attrModName.DefaultDisplayName = MODULE_ATTRIBUTE_DISPLAYNAME;
			attrModName.AttributeType = DimensionAttributeType.ForeignKey;
			// A Text formula holding the module name gives each factset row a fixed module value.
			attrModName.FormulaType = FormulaType.Text;
			attrModName.DataType = DataType.Text;
			attrModName.Formula = mod.Name;
			attrModName.Visibility = Visibility.Optional;
			return true;
		}

		private void AddVirtualLink(MetaDimension factset, ILinkChecker linkChecker)
		{
			// Needs the module dimension to exist, which AddModuleDimension ensures before calling
			// this. Example formula for factset Sales: "[Sales].[__SOLRODORModule_Name] =
			// [SOLRODORModule].[Name]".
			Link lnk = CreateLink(factset, MODULE_DIMENSION);
			lnk.Name = MODULE_DIMENSION;
			lnk.LinkType = LinkType.InnerJoin;
			lnk.IsDefaultLink = true;
			lnk.Formula = "[" + factset.Name + "].[" + MODULE_FK_NAME + "] = [" + MODULE_DIMENSION + "].[Name]";
			linkChecker.CheckLink(lnk);
		}

		public void GenerateMasterDetailLinks(ILinkChecker validator)
		{
			var commonFactsets = GetDimensions(DimensionType.Factset);
			foreach (MetaDimension factset in commonFactsets)
			{
				// Only combined-dimension factsets get reverse master-detail links.
				if (factset.BasedOnType != BasedOnType.CombinedDimensions)
					continue;
				IEnumerable<Link> detailLinks = factset.Links.FindAll(l => l.ToDimension.DimensionType == DimensionType.Factset);
				foreach (Link lnk in detailLinks)
				{
					MetaDimension detailFactset = lnk.ToDimension;
					// Each link to a detail factset gets a mirrored link named with "_REVERSE",
					// the reversed link type and the same formula.
					Link reverseLnk = CreateLink(detailFactset, lnk.FromDimension.Name);
					reverseLnk.Name = lnk.Name + "_REVERSE";
					reverseLnk.LinkType = lnk.Reverse;
					reverseLnk.Formula = lnk.Formula;
					// CheckLink is called only when the formula is non-empty; an empty formula or
					// a failed check removes the new link again.
					if (!(!string.IsNullOrEmpty(reverseLnk.Formula) && validator.CheckLink(reverseLnk)))
						reverseLnk.Remove(null);
				}
			}
		}

		public override void ApplyPropertyChanges(bool remove, bool customizedOnly)
		{
			// The model's own changes are applied first, then those of each child collection.
			base.ApplyPropertyChanges(remove, customizedOnly);
			MetaDimensions.ForEach(dim => dim.ApplyPropertyChanges(remove, customizedOnly));
			Templates.ForEach(templ => templ.ApplyPropertyChanges(remove, customizedOnly));
			AllModules.ForEach(mod => mod.ApplyPropertyChanges(remove, customizedOnly));
			TermDictionaries.ForEach(termDict => termDict.ApplyPropertyChanges(remove, customizedOnly));
			FunctionDefinitions.ForEach(funcDef => funcDef.ApplyPropertyChanges(remove, customizedOnly));
		}

		private IDictionary<string, MetaDimension> FindAutoConditionDimensions()
		{
			// Collects names from every dimension's AutoConditionRemovalDimensions, removes
			// duplicates, resolves them to dimensions, drops unknown names and keys the result by
			// dimension name.
			return MetaDimensions.SelectMany(d => d.AutoConditionRemovalDimensions).Distinct().Select(FindDimension).Where(d => d != null).ToDictionary(d => d.Name);
		}
	}
}
