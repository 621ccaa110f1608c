/*
 * A lightweight serializable table whose columns carry a name, a data type and a caption. Each row
 * is an object array whose positions match the column list. The XmlInclude and KnownType
 * attributes let the XML and data-contract serializers handle object-typed cells holding DBNull,
 * doubles or the Spark types. Column types travel as short names through DataTypeName and are
 * resolved back to a Type on read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Serialization;
using WelraTro.Toolkit.Collections;
using WelraTro.Toolkit.Collections.Generic;

namespace WelraTro.Toolkit.Data
{
  [XmlInclude(typeof(DBNull))]
  [XmlInclude(typeof(double))]
  [XmlInclude(typeof(double[]))]
  [XmlInclude(typeof(SparkValues))]
  [XmlInclude(typeof(SparkPercentage))]
  [XmlInclude(typeof(SparkPercentageCubic))]
  [XmlInclude(typeof(SparkPercentageSqrt))]
  [KnownType(typeof(DBNull))]
  [KnownType(typeof(double))]
  [KnownType(typeof(double[]))]
  [KnownType(typeof(SparkValues))]
  [KnownType(typeof(SparkPercentage))]
  [KnownType(typeof(SparkPercentageCubic))]
  [KnownType(typeof(SparkPercentageSqrt))]
  [DebuggerDisplay("{DebuggerDisplay, nq}")]
  public class LiteDataTable : INamedObject
  {
    public LiteColumnCollection Columns { get; set; } = new LiteColumnCollection();
    public List<object[]> Rows { get; set; } = new List<object[]>();

    public LiteDataTable()
    {
      Name = "LiteDataTable";
    }
    public LiteDataTable(string tableName)
    {
      Name = tableName ?? "LiteDataTable";
    }

    public string Name { get; set; }

    public object GetValue(object[] row, string columnName)
    {
      var index = Columns.IndexOf(columnName);
      // Columns and row cells share positions, so the column index selects the cell.
      return row[index];
    }

    public override string ToString()
    {
      // The output is a header line of names, then one line per row, all joined with "|". For
      // example, columns A and B with the row [1, "x"] give "A|B" then "1|x".
      return String.Join("|", Columns.Select(c => c.Name)) + Environment.NewLine
             + String.Join(Environment.NewLine, Rows.Select(r => String.Join("|", r)));
    }
  }

  public class LiteColumnCollection : List<LiteDataColumn>
  {
    public void Add(string name, Type dataType = null, string caption = null)
    {
      Add(new LiteDataColumn(name, dataType, caption));
    }
    public LiteDataColumn this[string name] { get { return this[IndexOf(name)]; } }
    public new int IndexOf(string columnName)
    {
      return this.IndexOf(c => c.Name == columnName);
    }
    public bool Contains(string columnName)
    {
      return IndexOf(columnName) > -1;
    }
  }

  [DebuggerDisplay("{Name} DataType={DataType}, Caption={Caption}")]
  public class LiteDataColumn
  {
    private string _caption;

    public string Name { get; set; }

    [DataMember(Name = "DataType"), XmlElement(ElementName = "DataType")]
    public string DataTypeName
    {
      get
      {
        // Writes only the short name, for example Int32, which the setter turns back into
        // System.Int32.
        return DataType.Name;
      }
      set
      {
        var rType = String.IsNullOrEmpty(value) ? "String" : value;
        // HyperLink is mapped directly; names starting with Spark are looked up under
        // WelraTro.Toolkit, all others under System. Type.GetType is told to throw, so an unknown
        // name fails deserialization instead of producing a null DataType.
        DataType = rType == "HyperLink" ? typeof(Types.HyperLink.HyperLink) : Type.GetType((rType.StartsWith("Spark") ? "WelraTro.Toolkit." : "System.") + rType, true);
      }
    }
    [XmlIgnore, IgnoreDataMember]
    public Type DataType { get; set; }
    /// <summary>
    /// A null backing field means the caption follows Name. Setting Caption to "Qty" on column Qty
    /// stores null, so renaming the column to Amount makes Caption read Amount.
    /// </summary>
    public string Caption
    {
      get { return _caption ?? Name; }
      set { _caption = value == Name ? null : value; }
    }
    /// <summary>
    /// A column built without arguments has a null Name and a string DataType.
    /// </summary>
    public LiteDataColumn() : this(null, null, null)
    { }
    public LiteDataColumn(string name, Type dataType = null, string caption = null)
    {
      Name = name;
      DataType = dataType ?? typeof(string);
      // Caption is assigned after Name so that its comparison against Name sees the final name.
      Caption = caption;
    }
  }

  public class ExtendedDataColumn : LiteDataColumn
  {
    [XmlAttribute]
    public string LookupDimension { get; set; }
    [XmlAttribute]
    public string LookupDisplayAttribute { get; set; }
    public bool IsLookup
    {
      get
      {
        // A column is a lookup only when both the dimension and the display attribute hold
        // non-blank text.
        return !String.IsNullOrWhiteSpace(LookupDimension) &&
               !String.IsNullOrWhiteSpace(LookupDisplayAttribute);
      }
    }
    public ColumnType ColumnType { get; set; }
    public bool IsVisible { get; set; }
    public bool IsOptional { get; set; }
    public bool IsReadOnly { get; set; }
    public bool IsInsertable { get; set; }
    public string DefaultValue { get; set; }
    /// <summary>
    /// An empty string counts as no default value.
    /// </summary>
    public bool HasDefaultValue { get { return !string.IsNullOrEmpty(DefaultValue); } }
  }
}
