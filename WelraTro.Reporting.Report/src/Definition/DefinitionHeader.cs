/*
 * Holds a report's metadata and switches and serves two storage paths. XmlSerializer writes the
 * ordered elements and arrays, while an ORM reading the data annotation attributes maps the
 * [Column] string properties, which pack data sources, parameters and the five boolean switches
 * into XML text. The collections are created on first read and can be replaced wholesale through
 * the *Internal setters. Any switch missing from stored Properties text falls back to
 * DefaultProperties, and the Primary* accessors read the first data source.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using WelraTro.Toolkit;

namespace WelraTro.Reporting.Report.Definition
{
    [XmlRoot(ElementName = "Header")]
    [DataContract]
    public class DefinitionHeader : IDefinitionHeader
    {
        /// <summary>
        /// Fallback values for GetProperty when stored Properties text lacks a switch; ForceRefresh
        /// and ReplaceIndirect default to false, the other three to true, matching the constructor
        /// and the DefaultValue attributes.
        /// </summary>
        private static readonly NameValueItem[] DefaultProperties =
        {
            new NameValueItem(nameof(ForceRefresh), false),
            new NameValueItem(nameof(ProtectInput), true),
            new NameValueItem(nameof(AddDetails), true),
            new NameValueItem(nameof(PreserveFormulas), true),
            new NameValueItem(nameof(ReplaceIndirect), false)
        };

        private string _version;
        private string _engineVersion;
        /// <summary>
        /// The *Internal setters may reset these fields to null; the next read of the matching
        /// property then creates an empty collection.
        /// </summary>
        private ParameterCollection _parameters;
        private ReportExpressionCollection _expressions;
        private DrillToDefinitionCollection _drills;
        private DataSourceCollection _dataSources;

        /// <summary>
        /// XmlSerializer builds the header through this constructor and omits a switch equal to its
        /// DefaultValue when writing, so the values set here must match those attributes for
        /// omitted switches to read back unchanged.
        /// </summary>
        public DefinitionHeader()
        {
            Id = Guid.NewGuid();
            DateCreated = DateTime.UtcNow;
            DateModified = DateTime.UtcNow;
            PreserveFormulas = AddDetails = ProtectInput = true;
            ReplaceIndirect = false;
        }

        [Category("General")]
        [Description("Unique identifier (GUID)")]
        [ReadOnly(true)]
        [XmlElement(Order = 0)]
        [DataMember]
        [Key]
        [Column(Order = 1)]
        public Guid Id { get; set; }

        [Category("General")]
        [Description("Report title")]
        [XmlElement(Order = 1)]
        [DataMember]
        public string Title { get; set; }

        [Category("General")]
        [Description("Report description")]
        [XmlElement(Order = 2)]
        [DataMember]
        public string Description { get; set; }

        [Category("General")]
        [Description("Search tags")]
        [XmlElement(Order = 3)]
        public string Keywords { get; set; }

        [Category("General")]
        [Description("Report author")]
        [XmlElement(Order = 4)]
        [DataMember]
        public string Author { get; set; }

        [Category("Version")]
        [Description("Report Version")]
        [XmlElement(Order = 5)]
        [DataMember]
        public string Version
        {
            get => string.IsNullOrEmpty(_version) ? "1.0" : _version;
            // Normalises to major.minor, so "2.5.1" is stored as "2.5"; text System.Version cannot
            // parse, such as "2" or null, throws.
            set => _version = new System.Version(value).ToString(2);
        }

        [Category("Version")]
        [Description("Minimum Report Engine Version")]
        [XmlElement(Order = 6)]
        [DataMember]
        public string EngineVersion
        {
            get => string.IsNullOrEmpty(_engineVersion) ? "1.0" : _engineVersion;
            // Keeps every parsed component, so "2.5.1" stays as is, and "02.5" becomes "2.5"
            // because parsing drops leading zeros.
            set => _engineVersion = new System.Version(value).ToString();
        }

        [Category("Version")]
        [Description("First date when this report created")]
        [XmlElement(Order = 7)]
        [DataMember]
        public DateTime DateCreated { get; set; }

        [Category("Version")]
        [Description("Last date when this report was modified")]
        [XmlElement(Order= 8)]
        [DataMember]
        public DateTime DateModified { get; set; }

        [Category("Version")]
        [Description("Last date when this report revision was published")]
        [XmlElement(Order = 9)]
        [DataMember]
        public DateTime? DatePublished { get; set; }

        [NotMapped]
        [Category("Misc")]
        [Description("Link to thumbnail picture")]
        [XmlElement(Order = 10)]
        public string ImageURL { get; set; }

        [Category("Misc")]
        [Description("Password")]
        [XmlElement(Order = 11)]
        [DataMember]
        public string Password { get; set; }

        [Category("Misc")]
        [Description("Indicates whether a license is required for this report")]
        [DefaultValue(false)]
        [XmlElement(Order = 12)]
        [DataMember]
        public bool RequireLicense { get; set; }

        /// <summary>
        /// Has no setter, so XmlSerializer fills the list returned by the getter when reading.
        /// </summary>
        [NotMapped]
        [XmlArray(Order = 13)]
        [DataMember]
        public DataSourceCollection DataSources => _dataSources ?? (_dataSources = new DataSourceCollection());

        [Column(nameof(DataSources))]
        [XmlIgnore]
        public string DataSourcesInternal
        {
            // Serialises the list to XML text for the DataSources column; reading it creates the
            // list if none exists yet.
            get { return XmlUtils.SerializeToString(DataSources); }
            set
            {
                // A null column value clears the field, and the next DataSources read creates an
                // empty list; any other text replaces the list wholesale.
                _dataSources = value == null ? null : XmlUtils.DeserializeFromString<DataSourceCollection>(value);
            }
        }

        [NotMapped]
        [XmlElement(Order = 14)]
        public string Dimensions { get; set; }

        [Column(nameof(Parameters))]
        [XmlIgnore]
        public string ParametersInternal
        {
            get { return XmlUtils.SerializeToString(Parameters); }
            set
            {
                // Same scheme as DataSourcesInternal, storing the parameters as XML text in the
                // Parameters column.
                _parameters = value == null ? null : XmlUtils.DeserializeFromString<ParameterCollection>(value);
            }
        }

        [NotMapped]
        [XmlArray(Order = 15)]
        [XmlArrayItem("Parameter")]
        [DataMember]
        public ParameterCollection Parameters => _parameters ?? (_parameters = new ParameterCollection());

        [NotMapped]
        [XmlArray(Order = 16)]
        [XmlArrayItem("ReportParameter")]
        public ParameterCollection ReportParameters => ShouldSerializeReportParameters() ? _parameters ?? (_parameters = new ParameterCollection()) : null;

        [NotMapped]
        [XmlArray(Order = 17, ElementName = "ReportExpressions")]
        public ReportExpressionCollection Expressions => _expressions ?? (_expressions = new ReportExpressionCollection());

        [NotMapped]
        [XmlArray(Order = 18, ElementName = nameof(DrillToDefinitions))]
        public DrillToDefinitionCollection DrillToDefinitions => _drills ?? (_drills = new DrillToDefinitionCollection());

        [NotMapped]
        [Category("Misc")]
        [Description("Indicates whether report should be refreshed each time it's opened")]
        [DefaultValue(false)]
        [XmlElement(Order = 19)]
        [IgnoreDataMember]
        public bool ForceRefresh { get; set; }

        [NotMapped]
        [Category("Misc")]
        [Description("Indicates whether non-input cells should be protected")]
        [DefaultValue(true)]
        [XmlElement(Order = 20)]
        [IgnoreDataMember]
        public bool ProtectInput { get; set; }

        [NotMapped]
        [Category("Misc")]
        [Description("Indicates whether LineItemDetails can be added in the storage dialog")]
        [DefaultValue(true)]
        [XmlElement(Order = 21)]
        [IgnoreDataMember]
        public bool AddDetails { get; set; }

        [NotMapped]
        [Category("Misc")]
        [Description("Indicates whether formulas of the rendered report should be preserved (if false they are replaced by their actual values and SOLRODORRef named ranges are removed)")]
        [DefaultValue(true)]
        [XmlElement(Order = 22)]
        [IgnoreDataMember]
        public bool PreserveFormulas { get; set; }

        [NotMapped]
        [Category("Misc")]
        [Description("Indicates whether INDIRECT() in formulas of the rendered report should be removed")]
        [XmlElement(Order = 23)]
        [IgnoreDataMember]
        public bool ReplaceIndirect { get; set; }

        [Column]
        [XmlIgnore]
        [DataMember]
        public string Properties
        {
            get
            {
                // The switches are NotMapped, so this single XML list of name/value pairs is what
                // the database column holds for all five.
                return XmlUtils.SerializeToString(new[]
                {
                    new NameValueItem(nameof(ForceRefresh), ForceRefresh),
                    new NameValueItem(nameof(ProtectInput), ProtectInput),
                    new NameValueItem(nameof(AddDetails), AddDetails),
                    new NameValueItem(nameof(PreserveFormulas), PreserveFormulas),
                    new NameValueItem(nameof(ReplaceIndirect), ReplaceIndirect),
                });
            }
            set
            {
                // Empty or whitespace text leaves props null, so every switch resets to its
                // DefaultProperties value instead of keeping its current one.
                NameValueItem[] props = string.IsNullOrWhiteSpace(value)
                    ? null
                    : XmlUtils.DeserializeFromString<NameValueItem[]>(value);
                // The lambda only supplies the property name and type and is never evaluated;
                // names in stored text must equal these property names to be found.
                ForceRefresh = GetProperty(props, () => ForceRefresh);
                ProtectInput = GetProperty(props, () => ProtectInput);
                AddDetails = GetProperty(props, () => AddDetails);
                PreserveFormulas = GetProperty(props, () => PreserveFormulas);
                ReplaceIndirect = GetProperty(props, () => ReplaceIndirect);
            }
        }

        /// <summary>
        /// Takes the member name from the lambda body, which must be a plain property access or the
        /// cast throws. Example: for () =&gt; AddDetails with props lacking that name, the search
        /// falls through to DefaultProperties and returns true.
        /// </summary>
        private static T GetProperty<T>(NameValueItem[] values, Expression<Func<T>> propertyExpression)
        {
            var expression = (MemberExpression)propertyExpression.Body;
            string propertyName = expression.Member.Name;
            var value = values?.FirstOrDefault(v => v.Name == propertyName) ??
                        DefaultProperties.First(v => v.Name == propertyName);
            return (T)value.Value;
        }

        /// <summary>
        /// XmlSerializer consults ShouldSerialize methods named after a property, so derived
        /// headers can override these two to choose between the Parameter and ReportParameter
        /// forms.
        /// </summary>
        public virtual bool ShouldSerializeParameters()
        {
            return true;
        }

        public virtual bool ShouldSerializeReportParameters()
        {
            return false;
        }

        [NotMapped]
        [XmlIgnore]
        public DataSource PrimaryDataSource => DataSources.FirstOrDefault();

        [XmlIgnore]
        public string PrimaryDataSourceName => PrimaryDataSource?.Name;

        [XmlIgnore]
        public string PrimaryIntegrationName => PrimaryDataSource?.IntegrationName;

        [XmlIgnore]
        public Guid PrimaryModelId => PrimaryDataSource != null && PrimaryDataSource.HasModel ? PrimaryDataSource.ModelId : Guid.Empty;
    }
}
