using System.Xml.Serialization;

namespace WelraTro.Reporting.Report.Definition
{
	/// <summary> Specifies a table index. </summary>
	public class TableIndex
	{
		/// <summary> Gets/sets the index name.</summary>
		[XmlAttribute]
		public string IndexName { get; set; }

		/// <summary> Gets/sets the table name to be indexed.</summary>
		[XmlAttribute]
		public string TableName { get; set; }

		/// <summary> Gets/sets whether the index is unique.</summary>
		[XmlAttribute]
		public bool IsUnique { get; set; }

		/// <summary> Gets/sets the <see cref="TableIndexType">index type</see> (Base or Custom). </summary>
		[XmlAttribute]
		public TableIndexType Type { get; set; }

		/// <summary> Gets/sets the set of <see cref="string">columns</see> to index. </summary>
		[XmlArray, XmlArrayItem("Column")]
		public string[] Columns { get; set; }
	}
}
