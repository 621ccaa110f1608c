using System;
using System.Diagnostics;
using System.Xml.Serialization;
using WelraTro.Reporting.Report.Render;
using WelraTro.Toolkit;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.ComponentModel;

namespace WelraTro.Reporting.Report.Instance
{
    /// <summary>
    /// Describes a drill down query data.
    /// </summary>
    public class DrillDownData
    {
        /// <summary>
        /// Gets or sets display name describing what is shown.
        /// Subject to be changed to query result information title once new database engine supports that.
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets queried results.
        /// </summary>
        public DataTable Data { get; set; }

        /// <summary>
        /// Gets or sets optional message which can be shown to the user, like in a case when no data was retrieved by the query.
        /// </summary>
        public string Message { get; set; }
    }

    /// <summary>
    /// Filter by column having given value. For example, Filter by Attribute Date or ProductType or Customer.Confidential with value True...
    /// </summary>
    [DebuggerDisplay("{Name}={Value}")]
    public class DrillDownFilter
    {
        /// <summary>
        /// Column to filter by.
        /// </summary>
        [XmlAttribute]
        public string Name { get; set; }

        /// <summary>
        /// Column value to filter the column by.
        /// </summary>
        [XmlText]
        public string Value { get; set; }
    }

    /// <summary>
    /// Defines a drill down query to be run. Use <see cref="DrillDownDescriptor.DrillDownScript"/> to generate a drill down script.
    /// </summary>
    public class DrillDownQuery
    {
        public DrillDownQuery()
        {
        }

        /// <summary>
        /// Captures the statement text and keeps the parsed conditions for in-memory use only.
        /// </summary>
        public DrillDownQuery(Reporting.Rql.RqlStatement rql)
        {
            Statement = rql.ToString(false);
            Conditions = rql.Conditions;
        }

        /// <summary>
        /// Name of datasourcer to use.
        /// </summary>
        [XmlAttribute]
        public string DataSource { get; set; }

        /// <summary>
        /// Drill to target.
        /// </summary>
        [XmlAttribute]
        public bool DrillTo { get; set; }

        /// <summary>
        /// Query title shown to the user. <see cref="DataTable.TableName"/> to set the title in a query. When no title is retrieved from the data it generates a name from the query itself.
        /// </summary>
        /// <remarks>
        /// Not used yet, will be used once query result returns DataTable.Name information.
        /// </remarks>
        [XmlAttribute]
        public string DisplayName { get; set; }

        /// <summary>
        /// Query to run.
        /// </summary>
        [XmlText]
        public string Statement { get; set; }

        /// <summary>
        /// Not serialized, so conditions are lost after an XML round trip.
        /// </summary>
        [XmlIgnore]
        public Reporting.Rql.RqlConditionList Conditions { get; internal set; }

        [XmlAttribute]
        [DefaultValue(DrillDownNotes.None)]
        public DrillDownNotes Notes { get; set; }

        /// <summary>
        /// Equality uses only data source and statement; title, drill-to flag and notes are
        /// ignored.
        /// </summary>
        public override bool Equals(object obj)
        {
            return Equals(obj as DrillDownQuery);
        }

        private bool Equals(DrillDownQuery other)
        {
            if (other == null) return false;

            return
                DataSource == other.DataSource &&
                Statement == other.Statement;
        }

        /// <summary>
        /// Hash is reference-based while Equals is value-based, so equal queries can land in
        /// different hash buckets.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    public class DrillDownEntry : SheetEntryBase
    {
        private readonly List<int> _indexes = new List<int>();

        /// <summary>
        /// Serialized as a comma-separated list, e.g. indexes 1, 4 and 7 become "1,4,7".
        /// </summary>
        [XmlAttribute("I")]
        public string IndexList
        {
            get
            {
                return string.Join(",", _indexes.Select(i => i.ToString()));
            }
            set
            {
                // An empty string yields no indexes, so an entry with no indexes can be
                // read back from its own empty output.
                _indexes.Clear();
                foreach (var s in value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    _indexes.Add(Convert.ToInt32(s));
                }
            }
        }

        /// <summary>
        /// Filters.
        /// </summary>
        [XmlArrayItem("Filter")]
        public DrillDownFilter[] Filters { get; set; }

        /// <summary>
        /// Query indexes shown in the entry cell.
        /// </summary>
        [XmlIgnore]
        public IEnumerable<int> QueryIndexes => _indexes;

        /// <summary>
        /// Keeps indexes unique and in first-added order.
        /// </summary>
        public void AddIndex(int index)
        {
            if (!_indexes.Contains(index))
            {
                _indexes.Add(index);
            }
        }

        public bool HasIndex(int index)
        {
            return _indexes.Contains(index);
        }
    }

    /// <summary>
    /// Drill down item with shared filters for corresponding sets of Entries.
    /// </summary>
    public class DrillDownItem
    {
        /// <summary>
        /// Gets or sets row or column index.
        /// </summary>
        [XmlAttribute]
        public int I { get; set; }

        /// <summary>
        /// Filters shared among related <see cref="DrillDownEntry"/> listed.
        /// </summary>
        public DrillDownFilter[] Filters { get; set; }

        public string FilterString
        {
            get
            {
                if (Filters == null) return null;
                // Tabs in filter names are shown as dots, e.g. "Account\tType" with value "Cash"
                // gives "Account.Type: Cash".
                return string.Join(", ", Filters.Select(f => f.Name.Replace('\t', '.') + ": " + f.Value));
            }
        }
    }

    public class DrillDownList : SheetListBase<DrillDownEntry>
    {
    }

    /// <summary>
    /// Details of a drill back.
    /// </summary>
    public class DrillDownInfo : SheetInfo
    {
        /// <summary>
        /// Keyed by row index so each row has at most one filter set.
        /// </summary>
        private readonly Dictionary<int, DrillDownItem> _rows = new Dictionary<int, DrillDownItem>();
        private readonly Dictionary<int, DrillDownItem> _columns = new Dictionary<int, DrillDownItem>();

        /// <summary>
        /// Flat collection of queries constructed in the drill down sheet. Queries can be used in multiple drill downs.
        /// </summary>
        public UniqueList<DrillDownQuery> Queries { get; set; } = new UniqueList<DrillDownQuery>();

        public DrillDownList DrillDowns { get; set; } = new DrillDownList();

        /// <summary>
        /// Common drill down filters for the drill down.
        /// </summary>
        public DrillDownItem Top { get; set; }

        /// <summary>
        /// Row definition in the Excel worksheet. Each unique row index (mapped to <see cref="DrillDownItem.I"/> to a set of filters define by drilled value on the row.
        /// </summary>
        [XmlArrayItem("Row")]
        public DrillDownItem[] Rows
        {
            // Dictionary order is not guaranteed, so row order after serialization is not defined.
            get => _rows.Values.ToArray();
            set
            {
                // A null value keeps the current rows instead of clearing them.
                if (value == null) return;
                _rows.Clear();
                foreach (var row in value)
                {
                    // Duplicate row indexes in the incoming array throw.
                    _rows.Add(row.I, row);
                }
            }
        }

        /// <summary>
        /// Column definition in the Excel worksheet. Each unique column index (mapped to <see cref="DrillDownItem.I"/> to a set of filters define by drilled value on the row.
        /// </summary>
        [XmlArrayItem("Column")]
        public DrillDownItem[] Columns
        {
            get => _columns.Values.ToArray();
            set
            {
                // A null value keeps the current columns instead of clearing them.
                if (value == null) return;
                _columns.Clear();
                foreach (var column in value)
                {
                    // Duplicate column indexes in the incoming array throw.
                    _columns.Add(column.I, column);
                }
            }
        }

        [XmlIgnore]
        public StorageQueries StorageQueries { get; } = new StorageQueries();

        /// <summary>
        /// The first filter set for a row wins; later calls for the same row are ignored.
        /// </summary>
        public void AddRow(int row, DrillDownFilter[] filters)
        {
            if (!_rows.ContainsKey(row))
            {
                _rows.Add(row, new DrillDownItem { I = row, Filters = filters });
            }
        }

        /// <summary>
        /// The first filter set for a column wins; later calls for the same column are ignored.
        /// </summary>
        public void AddColumn(int column, DrillDownFilter[] filters)
        {
            if (!_columns.ContainsKey(column))
            {
                _columns.Add(column, new DrillDownItem { I = column, Filters = filters });
            }
        }

        /// <summary>
        /// Combines filters from the most specific to the most general: entry, column, row, then
        /// top. Duplicates are kept.
        /// </summary>
        public DrillDownFilter[] GetFilters(DrillDownEntry entry)
        {
            var list = new List<DrillDownFilter>();

            // add entry filters
            if (entry.Filters != null)
            {
                list.AddRange(entry.Filters);
            }

            // add column filters
            var column = _columns.ContainsKey(entry.Column) ? _columns[entry.Column] : null;
            if (column?.Filters != null)
            {
                list.AddRange(column.Filters);
            }

            // add row filters
            var row = _rows.ContainsKey(entry.Row) ? _rows[entry.Row] : null;
            if (row?.Filters != null)
            {
                list.AddRange(row.Filters);
            }

            if (Top?.Filters != null)
            {
                list.AddRange(Top.Filters);
            }

            return list.ToArray();
        }
    }

    /// <summary>
    /// A collection of <see cref="DrillDownInfo"/>.
    /// </summary>
    public class DrillDownInfoCollection : NamedList<DrillDownInfo>
    {
        public DrillDownInfoCollection()
        {
        }

        public DrillDownInfoCollection(IEnumerable<DrillDownInfo> list)
            : base(list)
        {
        }

        /// <summary>
        /// Finds <see cref="DrillDownInfo"/> by enclosing sheet name.
        /// </summary>
        public DrillDownInfo FindBySheet(string sheetName)
        {
            // Title is tried first and the sheet name second, so a title match wins over a sheet
            // match.
            return this.FirstOrDefault(x => x.Title == sheetName) ?? // new versions
                this.FirstOrDefault(x => x.Sheet == sheetName); // old versions 
        }
    }
}
