/*
 * Serializable model of an executed report. ExecuteResult holds timing info, and output instances
 * that each hold data blocks of row values, plus drill-down and storage collections. A data block
 * can carry ExpandSteps, which record ranges marked with group -1 and the extra copies of ranges
 * tied to named groups. The storage types keep StorageEntry objects keyed by sheet cell (row,
 * column), and each entry holds key, value and info properties. From those properties StorageEntry
 * builds SQL predicate and constant fragments, with names bracket-quoted and text doubled-quoted.
 * Sheet names are not serialized on entries; StorageEntries writes them back from its dictionary
 * keys when its Entries are read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using WelraTro.Reporting.Report.Definition;
using WelraTro.Reporting.Report.Excel;
using WelraTro.Toolkit;
using WelraTro.Toolkit.Data;

namespace WelraTro.Reporting.Report.Instance
{
    /// <summary>
    /// The KnownType for object[] lets data-contract serialization handle Values, whose items are
    /// themselves object[] rows, as SetRows expects.
    /// </summary>
    [KnownType(typeof(object[]))]
    public class DataBlock
    {            
        public string Range { get; set; }
        [XmlAttribute]
        public int RowCount { get; set; }
        [XmlAttribute]
        public int ColumnCount { get; set; }
        [XmlAttribute, DefaultValue(0)]
        public int RowOffset { get; set; }
        [XmlAttribute, DefaultValue(0)]
        public int ColumnOffset { get; set; }
        [XmlAttribute, DefaultValue(false)]
        public bool ExpandCols { get; set; }
        [XmlAttribute, DefaultValue(false)]
        public bool ExpandRows { get; set; }
        [XmlAttribute, DefaultValue(false)]
        public bool HasLayout { get; set; }        

        public object[] Values { get; set; }
        public BlockRow[] Rows { get; set; }
        public ExpandSteps RowSteps { get; set; }
        public ExpandSteps ColumnSteps { get; set; }
        [XmlIgnore]
        public DrillDownInfo DrillDown { get; set; }
        [XmlIgnore]
        public StorageInfo Storage { get; set; }
        public NamedRangeList NamedRanges { get; set; }
        /// <summary>
        /// True only when there are no values and neither step list has any steps, so a block with
        /// no values but with row steps is not empty.
        /// </summary>
        public bool IsEmpty { get { return (ArrayUtils.IsNullOrEmpty(Values)) && (RowSteps == null || RowSteps.Steps.Count == 0) && (ColumnSteps == null || ColumnSteps.Steps.Count == 0); } }
        /// <summary>
        /// Checks only whether the step objects exist, so an ExpandSteps holding zero steps still
        /// counts.
        /// </summary>
        public bool HasSteps { get { return RowSteps != null || ColumnSteps != null; } }
        public bool HasRows { get { return !ArrayUtils.IsNullOrEmpty(Rows); } }

        /// <summary>
        /// Parses the Range text, then applies Offset with the stored row and column offsets, so
        /// the serialized Range itself stays unshifted.
        /// </summary>
        public ExcelRange GetRange()
        {
            return new ExcelRange(Range).Offset(RowOffset, ColumnOffset);
        }

        public override string ToString()
        {
            return String.Format("Range: {0}, Offset: ({1},{2})", Range, RowOffset, ColumnOffset);
        }

        /// <summary>
        /// Every element must be an object[] row. The column count comes from the first row only,
        /// so rows of other lengths are not detected. An empty array gives 0 rows and 0 columns,
        /// and a null array throws.
        /// </summary>
        public void SetRows(object[] rows)
        {
            ColumnCount = rows.Length == 0 ? 0 : ((object[]) rows[0]).Length;
            Values = rows;
            RowCount = rows.Length;
        }

        /// <summary>
        /// Computed from the counters, not from the length of Values; for example, 3 rows of 4
        /// columns gives 12.
        /// </summary>
        internal int ValueCount { get { return RowCount * ColumnCount; } }

        /// <summary>
        /// Pairs brs[i] with Rows[i] by index over Rows.Length, so brs must have at least as many
        /// items as Rows. An empty brs is skipped entirely. When both rows hold named ranges, the
        /// existing ones come first, then the incoming ones.
        /// </summary>
        public void MergeNamedRanges(List<BlockRow> brs)
        {
            if (brs.Count > 0)
            {
                for (int i = 0; i < Rows.Length; i++)
                {
                    if (ArrayUtils.IsNullOrEmpty(brs[i].NamedRanges))
                        continue;
                    
                    if (ArrayUtils.IsNullOrEmpty(Rows[i].NamedRanges))
                        Rows[i].NamedRanges = brs[i].NamedRanges;
                    else
                    {
                        //  both are not empty - merge
                        var both = new List<IndexedInfo>(Rows[i].NamedRanges);
                        both.AddRange(brs[i].NamedRanges);
                        Rows[i].NamedRanges = both.ToArray();
                    }
                }
            }
        }
    }

    /// <summary>
    /// One output sheet of a result, with the data blocks written to it.
    /// </summary>
    public struct ResultInstance
    {
        [XmlAttribute]
        public string Title { get; set; }
        [XmlAttribute]
        public string Result { get; set; }
        [XmlAttribute]
        public string Sheet { get; set; }
        [XmlAttribute]
        public string CopyToSheet { get; set; }
        public DataBlock[] DataBlocks { get; set; }

        /// <summary>
        /// Sums the ValueCount of each block; Enumerable.Sum throws ArgumentNullException when
        /// DataBlocks is null.
        /// </summary>
        public int ValueCount { get { return DataBlocks.Sum(bl => bl.ValueCount); } }
    }

    /// <summary>
    /// Durations are stored as millisecond longs so they serialize as plain numbers; the TimeSpan
    /// properties are XmlIgnore views over them.
    /// </summary>
    public struct ExecuteInfo
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Connection { get; set; }
        public string Company { get; set; }
        public DateTime Created { get; set; }
        public long ServerMilliseconds { get; set; }
        public long QueryMilliseconds { get; set; }
        public long ExpandMilliseconds { get; set; }
        public long DrilldownMilliseconds { get; set; }
        public long AnalyzeMilliseconds { get; set; }

        [XmlIgnore]
        public TimeSpan ServerTime { get { return new TimeSpan(ServerMilliseconds * 10000); } set { ServerMilliseconds = value.Ticks / 10000; } }
        [XmlIgnore]
        public TimeSpan QueryTime { get { return new TimeSpan(QueryMilliseconds * 10000); } set { QueryMilliseconds = value.Ticks / 10000; } }
        [XmlIgnore]
        public TimeSpan ExpandTime { get { return new TimeSpan(ExpandMilliseconds * 10000); } set { ExpandMilliseconds = value.Ticks / 10000; } }
        [XmlIgnore]
        public TimeSpan DrilldownTime { get { return new TimeSpan(DrilldownMilliseconds * 10000); } set { DrilldownMilliseconds = value.Ticks / 10000; } }
        [XmlIgnore]
        public TimeSpan AnalyzeTime { get { return new TimeSpan(AnalyzeMilliseconds * 10000); } set { AnalyzeMilliseconds = value.Ticks / 10000; } }
    }

    public struct ExecuteResult
    {
        /// <summary>
        /// The two sentinels differ only in their DataSheet text; every other member keeps its
        /// default.
        /// </summary>
        public static readonly ExecuteResult Empty = new ExecuteResult { DataSheet = "Empty" };
        public static readonly ExecuteResult Ignore = new ExecuteResult { DataSheet = "Ignore" };

        public Guid ReportId { get; set; }
        [XmlElement("Version")]
        public string InternalVersion { get; set; }
        /// <summary>
        /// Info is a public field, not a property, so callers can assign its members in place
        /// (result.Info.QueryTime = ...). With a struct-valued property that assignment would not
        /// compile.
        /// </summary>
        public ExecuteInfo Info;
        public ResultInstance[] Instances { get; set; }
        public DrillDownInfoCollection DrillDowns { get; set; }
        public StorageInfoCollection Storages { get; set; }
        public NameValueItemCollection Properties { get; set; }

        public string DataSheet { get; set; }
        public string Password { get; set; }

        /// <summary>
        /// Both sentinels leave Instances null, so both report empty here.
        /// </summary>
        public bool IsEmpty { get { return Instances == null || Instances.Length == 0; } }

        [XmlIgnore]
        public Version Version { get { return Version.Parse(InternalVersion ?? "1.0"); } set { InternalVersion = value?.ToString(); } }
    }

    public static class ResultExtensions
    {
        /// <summary>
        /// ExecuteResult is a struct, so it is passed by reference for the caller's result to take
        /// the new Properties.
        /// </summary>
        public static void SetProperties(this ref ExecuteResult result, ReportHeader header)
        {
            // Builds a fresh collection on each call, so any existing Properties are replaced
            // rather than merged. Each of the five header flags is keyed by the name of its
            // ReportProperties enum member.
            var list = new NameValueItemCollection();
            list.Add(ReportProperties.ForceRefresh.ToString(), header.ForceRefresh);
            list.Add(ReportProperties.ProtectInput.ToString(), header.ProtectInput);
            list.Add(ReportProperties.AddDetails.ToString(), header.AddDetails);
            list.Add(ReportProperties.PreserveFormulas.ToString(), header.PreserveFormulas);
            list.Add(ReportProperties.ReplaceIndirect.ToString(), header.ReplaceIndirect);

            result.Properties = list;
        }
    }

    /// <summary>
    /// Name is XmlIgnore, so a group read back from XML gets a new GUID name from the parameterless
    /// constructor instead of its original id.
    /// </summary>
    public class ExpandGroup : ItemRange, INamedObject
    {
        public ExpandGroup()
        {
            Name = Guid.NewGuid().ToString();
        }

        public ExpandGroup(string name, int from, int to)
        {
            Name = name;
            From = @from;
            To = to;
        }
        [XmlIgnore]
        public string Name { get; set; }
    }

    public class ExpandSteps
    {
        [XmlArray("Groups"), XmlArrayItem("Group")]
        public NamedList<ExpandGroup> Groups = new NamedList<ExpandGroup>();

        [XmlArray("Steps"), XmlArrayItem("Step")]
        public List<ExpandStep> Steps = new List<ExpandStep>();

        /// <summary>
        /// Appends a step with group -1 covering from..to, unless the last step also has group -1
        /// and the same From; then that step is extended instead. Example: last step [5:6],
        /// Remove(5,7) adds 7-5+1=3, so To becomes 9.
        /// </summary>
        public void Remove(int from, int to)
        {                        
            var last = Steps.LastOrDefault();
            if (last != null && last.Group == -1 && last.From == from)
                last.To += to - from + 1;
            else
                Steps.Add(new ExpandStep(from, to, -1));            
        }

        /// <summary>
        /// A count of 0 records destRange as a step with group -1. A count of 1 records nothing.
        /// Larger counts record a step built from destRange.To, 1 and (count-1)*destRange.Size,
        /// tied to the group for id; for example, Size 2 and count 4 gives 6.
        /// </summary>
        public void Add(string id, IItemRange sourceRange, IItemRange destRange, int count)
        {
            switch (count)
            {
                case 0:
                    Steps.Add(new ExpandStep(destRange, -1));
                    break;
                case 1:
                    break;
                default:
                    // The group index is reused for the same id, so a group keeps the source range
                    // from its first call.
                    var index = GroupIndex(id, sourceRange.From, sourceRange.To);
                    IItemRange right = new ItemRange(destRange.To, 1, (count - 1) * destRange.Size);                        
                    Steps.Add(new ExpandStep(right, index));
                    break;
            }
        }

        /// <summary>
        /// Returns the position of an existing group with this id, otherwise appends a new group
        /// with the given range. Later calls with the same id but a different range do not update
        /// the group.
        /// </summary>
        private int GroupIndex(string id, int from, int to)
        {
            if (Groups.Contains(id))
                return Groups.IndexOf(Groups[id]);

            Groups.Add(new ExpandGroup(id, from, to));
            return Groups.Count - 1;
            
        }
    }
    /// <summary>
    /// Group -1 marks a step that is not tied to any group, as produced by Remove and by Add with
    /// count 0.
    /// </summary>
    [DebuggerDisplay("[{From}:{To}]-{Size}, Gr:{Group}")]
    public class ExpandStep : ItemRange
    {
        public ExpandStep()
        {
        }

        public ExpandStep(IItemRange range, int groupIndex)
            : base(0, range)
        {
            Group = groupIndex;
        }

        public ExpandStep(int from, int to, int groupIndex)
        {
            From = from;
            To = to;
            Group = groupIndex;
        }

        [XmlAttribute]
        public int Group { get; set; }
    }

    /// <summary>
    /// Id has no setter, so XmlSerializer neither writes nor restores it. Every instance, including
    /// one read back from XML, gets a fresh GUID.
    /// </summary>
    public abstract class SheetInfo : INamedObject
    {
        public const string DoNotRender = "---";

        public SheetInfo() { }

        [XmlAttribute]
        public Guid Id { get; } = Guid.NewGuid();
        [XmlAttribute]
        public string Sheet { get; set; }
        [XmlAttribute]
        public string Title { get; set; }
        [XmlAttribute]
        public Guid OriginatingId { get; set; }
        /// <summary>
        /// The explicit implementation exposes the Id text as the name only through INamedObject.
        /// </summary>
        string INamedObject.Name { get { return Id.ToString(); } }
    }

    /// <summary>
    /// XmlInclude lets the serializer handle the derived entry types. The cell and definition-cell
    /// attributes are written under the short names R, C, DR and DC.
    /// </summary>
    [XmlInclude(typeof(DrillDownEntry))]
    [XmlInclude(typeof(StorageEntry))]
    public abstract class SheetEntryBase : INamedObject
    {
        [XmlAttribute("R")]
        public int Row { get; set; }
        [XmlAttribute("C")]
        public int Column { get; set; }
        
        [XmlAttribute("DR"), DefaultValue(0)]
        public int DefinitionRow { get; set; }
        [XmlAttribute("DC"), DefaultValue(0)]
        public int DefinitionColumn { get; set; }

        /// <summary>
        /// Built from the cell position; for example, row 3, column 7 gives "R3C7".
        /// </summary>
        public string Name { get { return String.Format("R{0}C{1}", Row, Column); } }
    }

    /// <summary>
    /// Entries are held in a MatrixMapping addressed by each entry's Row and Column.
    /// </summary>
    public class SheetListBase<T> : IEnumerable<T> where T : SheetEntryBase, new()
    {
        private readonly MatrixMapping<T> _list = new MatrixMapping<T>();

        #region Find members

        [XmlArrayItem("Entry")]
        public T[] Entries { get { return _list.Items.ToArray(); } set { _list.Clear(); foreach (var value1 in value) _list.FindOrAdd(value1.Row, value1.Column, value1); } }

        public int Count { get { return _list.Items.Count(); } }

        /// <summary>
        /// Looks only for a first item instead of counting all of them.
        /// </summary>
        public bool IsEmpty { get { return _list.Items.FirstOrDefault() == null; } }

        public T Find(int row, int column)
        {
            return _list.Find(row, column);
        }

        public T FindOrAdd(int row, int column, Func<T> factory)
        {
            return _list.FindOrAdd(row, column, factory);
        }

        public void FindOrAdd(T entry)
        {
            _list.FindOrAdd(entry.Row, entry.Column, entry);
        }

        /// <summary>
        /// Add goes through FindOrAdd, keyed on the entry's Row and Column.
        /// </summary>
        public void Add(T entry)
        {
            FindOrAdd(entry);
        }
        public void AddRange(IEnumerable<T> entries)
        {
            foreach (var entry in entries)
                Add(entry);
        }

        #endregion

        public IEnumerator<T> GetEnumerator()
        {
            return _list.Items.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class Coordinate
    {
        public Coordinate()
        {
        }

        public Coordinate(int row, int column)
        {
            Row = row;
            Column = column;
        }

        /// <summary>
        /// Formatted as "column;row", column first; for example, row 4, column 2 gives "2;4". The
        /// setter throws if there is no ';' separator, and Convert.ToInt32 throws FormatException
        /// on non-numeric parts.
        /// </summary>
        [DataMember, XmlIgnore]
        public string I
        {
            get
            {
                return String.Format("{0};{1}", Column, Row);
            }
            set
            {
                var values = value.Split(';');
                Column = Convert.ToInt32(values[0]);
                Row = Convert.ToInt32(values[1]);
            }
        }
        [IgnoreDataMember, XmlAttribute]
        public int Column { get; set; }
        [IgnoreDataMember, XmlAttribute]
        public int Row { get; set; }
    }

    public class Reference : Coordinate
    {
        public Reference()
        {
        }

        public Reference(int row, int column)
            : base(row, column)
        {
        }

        /// <summary>
        /// Data-contract-only marker that defaults to 'r' and is not written to XML.
        /// </summary>
        [DataMember, XmlIgnore]
        public char T { get; set; } = 'r';
    }

    [XmlInclude(typeof(Coordinate))]
    [XmlInclude(typeof(Reference))]
    [KnownType(typeof(Coordinate))]
    [KnownType(typeof(Reference))]
    [DebuggerDisplay("{Dimension}.{Name} ({IsKey}): {Value}")]
    public class StorageProperty : NamedObject
    {
        /// <summary>
        /// Must set IsKey to true, because DefaultValue(true) makes XmlSerializer omit a true
        /// value. On reading, a missing attribute then leaves this constructor's value in place.
        /// </summary>
        public StorageProperty()
        {
            IsKey = true;
        }

        /// <summary>
        /// Key properties are the ones Keys returns.
        /// </summary>
        public static StorageProperty CreateKeyProperty(string dimension, string name, object value)
        {
            return new StorageProperty(dimension, name, value);
        }

        /// <summary>
        /// Value properties are neither key nor info, so they appear in StorageEntry.Values.
        /// </summary>
        public static StorageProperty CreateValueProperty(string dimension, string name, object value)
        {
            return new StorageProperty(dimension, name, value, false);
        }

        /// <summary>
        /// Info properties are excluded from both Keys and Values.
        /// </summary>
        public static StorageProperty CreateInfoProperty(string dimension, string name, object value)
        {
            return new StorageProperty(dimension, name, value, false, true);
        }

        public StorageProperty(string dimension, string name, object value, bool isKey = true, bool isInfo = false)
        {
            Dimension = dimension;
            Name = name;
            // null and DBNull both become null, and a Coordinate is kept as an object. Any other
            // value is stored as text from ToString called with the invariant culture.
            Value = value == null || value == DBNull.Value ? null : value is Coordinate ? value : value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            IsKey = isKey;
            IsInfo = isInfo;
        }

        [XmlAttribute, DefaultValue(null)]
        public string Dimension { get; set; }
        public object Value { get; set; }
        [XmlAttribute, DefaultValue(true)]
        public bool IsKey { get; set; }
        [XmlAttribute, DefaultValue(false)]
        public bool IsInfo { get; set; }
        /// <summary>
        /// Not serialized, so it is lost on an XML round trip.
        /// </summary>
        [XmlIgnore]
        public bool IsRaw { get; set; }
    }

    [KnownType(typeof(DBNull))]
    [KnownType(typeof(double))]
    [XmlInclude(typeof(DBNull))]
    [XmlInclude(typeof(double))]
    public class StorageEntry : SheetEntryBase
    {
        /// <summary>
        /// Returns the value of the first property whose dimension and name match exactly. It
        /// returns null both when no property matches and when the match holds a null value.
        /// </summary>
        public object GetValue(string dimensionName, string attributeName)
        {
            var property = Properties.FirstOrDefault(p => p.Dimension == dimensionName && p.Name == attributeName);
            return property == null ? null : property.Value;
        }

        /// <summary>
        /// Gives "[table].[column] = constant" when a value exists and "[table].[column] IS NULL"
        /// otherwise. Example: column "A]b" is written as "[A]]b]", and text x'y becomes N'x''y'.
        /// </summary>
        public string CheckValue(string dimensionName, string attributeName, string tableName, string columnName)
        {
            var attrValue = GetValue(dimensionName, attributeName);
            if (attrValue != null)
            {
                return "[" + QuoteName(tableName) + "].[" + QuoteName(columnName) + "] = " + GetSqlConstant(attrValue);
            }
            return "[" + QuoteName(tableName) + "].[" + QuoteName(columnName) + "] IS NULL";
        }

        /// <summary>
        /// Same constant as in CheckValue, but the SQL literal NULL is returned when no value is
        /// found.
        /// </summary>
        public string GetConstant(string dimensionName, string attributeName)
        {
            var attrValue = GetValue(dimensionName, attributeName);
            if (attrValue != null)
            {
                return GetSqlConstant(attrValue);
            }
            return "NULL";
        }

        /// <summary>
        /// Doubling ']' keeps the name from closing the bracket early. A null name yields null,
        /// which concatenates as empty and gives "[]".
        /// </summary>
        private static string QuoteName(string name)
        {
            return name == null ? null : name.Replace("]", "]]");
        }

        /// <summary>
        /// Types that TypeUtils reports as float numeric are converted to decimal and written with
        /// the invariant culture. Any other value becomes a Unicode N'...' literal with each single
        /// quote doubled.
        /// </summary>
        private static string GetSqlConstant(object attrValue)
        {
            if (TypeUtils.IsFloatNumeric(attrValue.GetType()))
                return Convert.ToDecimal(attrValue).ToString(System.Globalization.CultureInfo.InvariantCulture);
            else
                return "N'" + (attrValue.ToString(System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty).Replace("'", "''") + "'";
        }

        /// <summary>
        /// Get-only lists are still filled by XmlSerializer, which adds the items to the existing
        /// list.
        /// </summary>
        [XmlArrayItem("Property")]
        public List<StorageProperty> Properties { get; } = new List<StorageProperty>();
        [XmlArrayItem("Row")]
        public List<StorageDetail> Rows { get; } = new List<StorageDetail>();
        [XmlAttribute, DefaultValue(StorageStrategy.Auto)]
        public StorageStrategy Strategy { get; set; }
        [XmlAttribute, DefaultValue(false)]
        public bool StoreAlways { get; set; }
        [XmlAttribute, DefaultValue(StorageFilter.None)]
        public StorageFilter Filter { get; set; }
        [XmlAttribute, DefaultValue(false)]
        public bool IgnoreDefault { get; set; }
        [XmlAttribute, DefaultValue(false)]
        public bool SuppressDelete { get; set; }

        [XmlAttribute, DefaultValue(0)]
        public int Count { get; set; }
        [XmlAttribute, DefaultValue(0)]
        public int ReferenceColumnOffset { get; set; }
        [XmlAttribute]
        public string Id { get; set; }

        #region NotSerialized

        [XmlIgnore]
        public string BaseDimension
        {
            // Falls back to the first property's dimension when nothing is set, and gives null
            // when there are no properties.
            get { return _baseDimension ?? Properties.FirstOrDefault()?.Dimension; }
            set { _baseDimension = value; }
        }
        private string _baseDimension;

        /// <summary>
        /// Not serialized; StorageEntries.Entries fills it from the dictionary key.
        /// </summary>
        [XmlIgnore, IgnoreDataMember]
        public string Sheet { get; set; }
        [XmlIgnore, IgnoreDataMember]
        public IEnumerable<StorageProperty> Keys { get { return Properties.Where(p => p.IsKey); } }
        [XmlIgnore, IgnoreDataMember]
        public IEnumerable<StorageProperty> Values { get { return Properties.Where(p => !p.IsKey && !p.IsInfo); } }

        #endregion
    }

    public class StorageDetail
    {
        [XmlAttribute]
        public string Line { get; set; }
        [XmlAttribute]
        public string Description { get; set; }
        [XmlAttribute]
        public double Amount { get; set; }
        [XmlAttribute]
        public string Comment { get; set; }
    }

    public class StorageList : SheetListBase<StorageEntry>
    {
    }

    public class StorageQuery
    {
        [XmlAttribute("DR")]
        public int DefinitionRow { get; set; }
        [XmlAttribute("DC")]
        public int DefinitionColumn { get; set; }
        public string Statement { get; set; }
        public string Title { get; set; }
        public string PeriodFct { get; set; }
    }

    public class StorageQueries : List<StorageQuery>
    {
        /// <summary>
        /// The factory is called only when no query exists yet for that definition cell, so this
        /// method adds at most one query per (row, column).
        /// </summary>
        public void TryAdd(int row, int col, Func<int, int, StorageQuery> factory)
        {
            if (this.Any(qu => qu.DefinitionRow == row && qu.DefinitionColumn == col))
                return;
            Add(factory(row, col));
        }

        /// <summary>
        /// Matches on the entry's definition cell, not its sheet cell, and returns null when there
        /// is no match.
        /// </summary>
        public StorageQuery this[StorageEntry entry]
        {
            get { return this.FirstOrDefault(qu => qu.DefinitionRow == entry.DefinitionRow && qu.DefinitionColumn == entry.DefinitionColumn); }
        }
    }

    public class StorageInfo : SheetInfo
    {
        public StorageList StorageEntries { get; } = new StorageList();
        public StorageQueries Queries { get; } = new StorageQueries();
        public NamedList<LiteDataTable> Details { get; } = new NamedList<LiteDataTable>();

        /// <summary>
        /// Details is initialized and get-only, so the lookup comes down to Contains by name.
        /// </summary>
        public bool HasDetails(string dimensionName)
        {
            return Details != null && Details.Contains(dimensionName);
        }
    }

    public class StorageInfoCollection : NamedList<StorageInfo>
    {
        public StorageInfoCollection() { }

        public StorageInfoCollection(IEnumerable<StorageInfo> list)
            : base(list)
        {
        }
    }
    

    /// <summary>
    /// Maps a sheet name to the entries stored on that sheet.
    /// </summary>
    public class StorageEntries : SerializableDictionary<string, StorageEntry[]>
    {
        public StorageEntries()
        {
        }

        /// <summary>
        /// Groups the entries by their Sheet value, which becomes the dictionary key.
        /// </summary>
        public StorageEntries(IEnumerable<StorageEntry> entries)
        {
            foreach (var kv in entries.GroupBy(i => i.Sheet))
                Add(kv.Key, kv.ToArray());
        }

        /// <summary>
        /// Flattens all sheets into one array and writes each key back into the item's Sheet, since
        /// Sheet is not serialized. Reading this property changes the items.
        /// </summary>
        public IEnumerable<StorageEntry> Entries
        {
            get
            {
                var entries = new List<StorageEntry>();
                foreach (var pair in this)
                {
                    foreach (var item in pair.Value)
                    {
                        item.Sheet = pair.Key;
                        entries.Add(item);
                    }
                }
                return entries.ToArray();
            }
        }

        /// <summary>
        /// Sums the array lengths across all sheets.
        /// </summary>
        public int TotalCount { get { return this.Sum(i => i.Value.Length); } }
    }
}
