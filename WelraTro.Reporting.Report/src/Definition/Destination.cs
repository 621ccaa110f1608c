using System.ComponentModel;
using System.Xml.Serialization;
using WelraTro.Toolkit;
using RD = WelraTro.Reporting.Report.Definition;

namespace WelraTro.Reporting.Report.Definition
{
	/// <summary>
	/// Stores information about a target table.
	/// </summary>
	public class Destination : ISourceColumnsFilter
	{
		public Destination()
		{
			// parameterless constructor for serialization.
		}

		/// <summary>
		/// Without a tree name, TreeName stays null.
		/// </summary>
		public Destination(string name, string schema, string dataSource) : this(name, schema, dataSource, null) { }
		public Destination(string name, string schema, string dataSource, string treeName)
		{
			Name = name;
			Schema = schema;
			DataSource = dataSource;
			TreeName = treeName;
		}

		/// <summary> Gets/sets the <see cref="string">table name</see>. </summary>
		[XmlAttribute]
		public string Name { get; set; }

		/// <summary> Gets/sets the table's target <see cref="string">schema</see>.</summary>
		[XmlAttribute]
		public string Schema { get; set; }

		/// <summary> Gets/sets the table's target <see cref="string">data source</see>. </summary>
		[XmlAttribute]
		public string DataSource { get; set; }

		/// <summary> Gets/sets whether the table is supposed to be kept or dropped after loading. </summary>
		[XmlAttribute, DefaultValue(false)]
		public bool KeepTable { get; set; }
		/// <summary> Gets/sets the generated tree name. </summary>
		[XmlAttribute]
		public string TreeName { get; set; }

		/// <summary> Gets/sets the alias for the table. </summary>
		[XmlAttribute]
		public string TreeAlias { get; set; }

		#region Formulas

		/// <summary> Gets/sets a set of <see cref="RD.SourceColumn">columns</see> to export. </summary>
		[XmlArray, XmlArrayItem("Column")]
		public SourceColumn[] Columns { get; set; }

		/// <summary> Gets/sets the set of <see cref="TableIndex">table indexes</see> to create after loading. </summary>
		[XmlArray, XmlArrayItem("Index")]
		public TableIndex[] Indexes { get; set; }

		/// <summary> Gets/sets the set of <see cref="string">data rules</see> to apply after loading.</summary>
		[XmlArray, XmlArrayItem("DataRule")]
		public string[] DataRules { get; set; }

		/// <summary> Gets/sets the set of <see cref="string">table/column attributes</see> to apply. </summary>
		[XmlArray, XmlArrayItem("Attribute")]
		public NameValueItem[] Cleanup { get; set; }

		#endregion Formulas
	}
}
