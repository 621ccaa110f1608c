// Stand-in for the Excel Worksheet and Chart sheets: sparse cell store, custom properties, protection, list objects and pivot caches.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlSheetVisibility { xlSheetVisible = -1, xlSheetHidden = 0, xlSheetVeryHidden = 2 }
    public enum XlListObjectSourceType { xlSrcExternal = 0, xlSrcRange = 1 }
    public enum XlCutCopyMode { xlCopy = 1, xlCut = 2 }
    public enum XlYesNoGuess { xlGuess = 0, xlYes = 1, xlNo = 2 }
    public enum XlPivotTableSourceType { xlDatabase = 1, xlExternal = 2 }
    public enum XlPivotTableVersionList { xlPivotTableVersion12 = 3, xlPivotTableVersion14 = 4 }

    internal class Cell
    {
        public object Value;
        public string Formula;
        public string NumberFormat = "General";
        public Comment Comment;
        public Font Font = new Font();
        public bool Locked = true;
        public string Border;

        public bool IsEmpty => Value == null && Formula == null && Comment == null && NumberFormat == "General" && Font.IsDefault && Locked && Border == null;

        public Cell Clone()
        {
            var cell = new Cell { Value = Value, Formula = Formula, NumberFormat = NumberFormat, Locked = Locked, Border = Border, Comment = Comment?.Clone(), Font = Font.Clone() };
            if (cell.Comment != null)
                cell.Comment.Owner = cell;
            return cell;
        }
    }

    public interface _Worksheet
    {
        string Name { get; set; }
        int Index { get; }
        Workbook Parent { get; }
        Application Application { get; }
        XlSheetVisibility Visible { get; set; }
        Range Cells { get; }
        Range Rows { get; }
        Range Columns { get; }
        Range UsedRange { get; }
        IndexedProperty<Range> Range { get; }
        Names Names { get; }
        CustomProperties CustomProperties { get; }
        bool ProtectContents { get; }
        void Activate();
        void Delete();
        void Copy(object Before = null, object After = null);
        void Unprotect(object Password = null);
        void Protect(object Password = null, object DrawingObjects = null, object Contents = null, object Scenarios = null, object UserInterfaceOnly = null,
            object AllowFormattingCells = null, object AllowFormattingColumns = null, object AllowFormattingRows = null, object AllowInsertingColumns = null,
            object AllowInsertingRows = null, object AllowInsertingHyperlinks = null, object AllowDeletingColumns = null, object AllowDeletingRows = null,
            object AllowSorting = null, object AllowFiltering = null, object AllowUsingPivotTables = null);
    }

    public class Worksheet : System.Dynamic.DynamicObject, _Worksheet
    {
        internal const int MaxRows = 1048576, MaxColumns = 16384;
        internal readonly SortedDictionary<long, Cell> CellStore = new SortedDictionary<long, Cell>();
        internal readonly HashSet<int> HiddenRows = new HashSet<int>(), HiddenColumns = new HashSet<int>();
        string m_name, m_password;

        internal Worksheet(Workbook wb, string name)
        {
            Parent = wb;
            m_name = name;
            Names = new Names(wb, this);
            Selection = ActiveCell = new Range(this, 1, 1, 1, 1);
        }

        internal static long Key(int row, int column) => ((long)row << 15) | (uint)column;
        internal static int RowOf(long key) => (int)(key >> 15);
        internal static int ColumnOf(long key) => (int)(key & 0x7FFF);

        public Workbook Parent { get; }
        public Application Application => Parent.Application;
        public int Index => Parent.Sheets.Items.IndexOf(this) + 1;
        public XlSheetVisibility Visible { get; set; } = XlSheetVisibility.xlSheetVisible;
        public Names Names { get; }
        public CustomProperties CustomProperties { get; } = new CustomProperties();
        public Protection Protection { get; } = new Protection();
        public ListObjects ListObjects => new ListObjects(this);
        public bool ProtectContents { get; private set; }
        public bool ProtectDrawingObjects { get; private set; }
        public bool ProtectScenarios { get; private set; }
        public bool EnableOutlining { get; set; }
        public Range ActiveCell { get; internal set; }
        public Range Selection { get; internal set; }

        public string Name
        {
            get => m_name;
            set
            {
                if (Parent.Sheets.Items.Any(s => s != this && string.Equals(Workbook.SheetName(s), value, StringComparison.OrdinalIgnoreCase)))
                    throw new COMException("A sheet named " + value + " already exists.");
                m_name = value;
            }
        }

        public Range Cells => new Range(this, 1, 1, MaxRows, MaxColumns);
        public Range Rows => new Range(this, 1, 1, MaxRows, MaxColumns, RangeKind.Rows);
        public Range Columns => new Range(this, 1, 1, MaxRows, MaxColumns, RangeKind.Columns);
        public IndexedProperty<Range> Range => new IndexedProperty<Range>(a => this[a[0], a[1]]);

        // A late-bound sheet.Range("A1") (Excel's parameterized property, called through IDispatch) lands here.
        public override bool TryInvokeMember(System.Dynamic.InvokeMemberBinder binder, object[] args, out object result)
        {
            result = binder.Name == "Range" && args.Length > 0 ? this[args[0], args.Length > 1 ? args[1] : null] : null;
            return result != null;
        }

        public Range this[object Cell1, object Cell2 = null]
        {
            get
            {
                var first = Cell1 as Range ?? Excel.Range.Parse(Parent, this, Convert.ToString(Cell1)) ?? throw new COMException("Invalid range " + Cell1);
                if (Cell2 == null || Cell2 is System.Reflection.Missing)
                    return first;
                var second = Cell2 as Range ?? Excel.Range.Parse(Parent, this, Convert.ToString(Cell2));
                return Excel.Range.Combine(new[] { first, second }).Bounds();
            }
        }

        public Range UsedRange
        {
            get
            {
                var used = CellStore.Where(c => !c.Value.IsEmpty).Select(c => c.Key).ToList();
                if (used.Count == 0)
                    return new Range(this, 1, 1, 1, 1);
                return new Range(this, used.Min(RowOf), used.Min(ColumnOf), used.Max(RowOf), used.Max(ColumnOf));
            }
        }

        internal Cell GetCell(int row, int column, bool create)
        {
            Cell cell;
            if (!CellStore.TryGetValue(Key(row, column), out cell) && create)
                CellStore[Key(row, column)] = cell = new Cell();
            return cell;
        }

        public void Activate()
        {
            Parent.Activate();
            if (Parent.Active == this)
                return;
            Parent.Active = this;
            Application.OnSheetActivate(this);
        }

        public void Select(object Replace = null) => Activate();

        public void Delete() => Parent.Sheets.Remove(this);

        public void Copy(object Before = null, object After = null) => new Sheets(Parent, new object[] { this }).Copy(Before, After);

        public void Protect(object Password = null, object DrawingObjects = null, object Contents = null, object Scenarios = null, object UserInterfaceOnly = null,
            object AllowFormattingCells = null, object AllowFormattingColumns = null, object AllowFormattingRows = null, object AllowInsertingColumns = null,
            object AllowInsertingRows = null, object AllowInsertingHyperlinks = null, object AllowDeletingColumns = null, object AllowDeletingRows = null,
            object AllowSorting = null, object AllowFiltering = null, object AllowUsingPivotTables = null)
        {
            m_password = Password as string;
            ProtectDrawingObjects = DrawingObjects as bool? ?? true;
            ProtectContents = Contents as bool? ?? true;
            ProtectScenarios = Scenarios as bool? ?? true;
            Protection.Set(AllowFormattingCells, AllowFormattingColumns, AllowFormattingRows, AllowInsertingColumns, AllowInsertingRows, AllowInsertingHyperlinks,
                AllowDeletingColumns, AllowDeletingRows, AllowSorting, AllowFiltering, AllowUsingPivotTables);
        }

        public void Unprotect(object Password = null)
        {
            if (!string.IsNullOrEmpty(m_password) && m_password != Password as string)
                throw new COMException("The password you supplied is not correct.");
            ProtectContents = ProtectDrawingObjects = ProtectScenarios = false;
            m_password = null;
        }

        internal void Calculate()
        {
            foreach (var entry in CellStore.Where(c => c.Value.Formula != null).ToList())
                entry.Value.Value = FormulaEngine.Evaluate(this, RowOf(entry.Key), ColumnOf(entry.Key), entry.Value.Formula);
        }

        internal Worksheet CloneTo(Workbook wb, string name)
        {
            var ws = new Worksheet(wb, name) { Visible = Visible, EnableOutlining = EnableOutlining };
            foreach (var c in CellStore)
                ws.CellStore[c.Key] = c.Value.Clone();
            foreach (CustomProperty p in CustomProperties)
                ws.CustomProperties.Add(p.Name, p.Value);
            foreach (var n in Names.Items)
                ws.Names.Add(n.Key, Convert.ToString(n.RefersTo).Replace(m_name + "!", name + "!"));
            return ws;
        }

        internal XElement ToXml() => new XElement("Worksheet", new XAttribute("Name", Name), new XAttribute("Visible", Visible),
            CustomProperties.Items.Select(p => Workbook.Value("Property", p.Value).With(new XAttribute("Name", p.Name))),
            Names.ToXml(),
            CellStore.Where(c => !c.Value.IsEmpty).Select(c => Workbook.Value("Cell", c.Value.Formula == null ? c.Value.Value : null).With(
                new XAttribute("R", RowOf(c.Key)), new XAttribute("C", ColumnOf(c.Key)),
                c.Value.Formula == null ? null : new XAttribute("Formula", c.Value.Formula),
                c.Value.NumberFormat == "General" ? null : new XAttribute("NumberFormat", c.Value.NumberFormat),
                c.Value.Comment == null ? null : new XAttribute("Comment", c.Value.Comment.Text()),
                c.Value.Font.ToXml())));

        internal void FromXml(XElement e)
        {
            m_name = (string)e.Attribute("Name");
            Visible = (XlSheetVisibility)Enum.Parse(typeof(XlSheetVisibility), (string)e.Attribute("Visible"));
            foreach (var p in e.Elements("Property"))
                CustomProperties.Add((string)p.Attribute("Name"), Workbook.Value(p));
            foreach (var c in e.Elements("Cell"))
            {
                var cell = GetCell((int)c.Attribute("R"), (int)c.Attribute("C"), true);
                cell.Value = Workbook.Value(c);
                cell.Formula = (string)c.Attribute("Formula");
                cell.NumberFormat = (string)c.Attribute("NumberFormat") ?? "General";
                cell.Comment = c.Attribute("Comment") == null ? null : new Comment((string)c.Attribute("Comment")) { Owner = cell };
                cell.Font.FromXml(c);
            }
            Names.FromXml(e);
        }
    }

    public class Protection
    {
        public bool AllowFormattingCells { get; private set; }
        public bool AllowFormattingColumns { get; private set; }
        public bool AllowFormattingRows { get; private set; }
        public bool AllowInsertingColumns { get; private set; }
        public bool AllowInsertingRows { get; private set; }
        public bool AllowInsertingHyperlinks { get; private set; }
        public bool AllowDeletingColumns { get; private set; }
        public bool AllowDeletingRows { get; private set; }
        public bool AllowSorting { get; private set; }
        public bool AllowFiltering { get; private set; }
        public bool AllowUsingPivotTables { get; private set; }

        internal void Set(params object[] flags)
        {
            var b = flags.Select(f => f as bool? ?? false).ToArray();
            AllowFormattingCells = b[0]; AllowFormattingColumns = b[1]; AllowFormattingRows = b[2]; AllowInsertingColumns = b[3]; AllowInsertingRows = b[4];
            AllowInsertingHyperlinks = b[5]; AllowDeletingColumns = b[6]; AllowDeletingRows = b[7]; AllowSorting = b[8]; AllowFiltering = b[9]; AllowUsingPivotTables = b[10];
        }
    }

    public class CustomProperty
    {
        internal CustomProperties Owner;

        public string Name { get; internal set; }
        public object Value { get; set; }

        public void Delete() => Owner.Items.Remove(this);
    }

    public class CustomProperties : IEnumerable
    {
        internal readonly List<CustomProperty> Items = new List<CustomProperty>();

        public int Count => Items.Count;
        public CustomProperty this[object Index] => Items[Convert.ToInt32(Index) - 1];

        public CustomProperty Add(string Name, object Value)
        {
            var prop = new CustomProperty { Owner = this, Name = Name, Value = Value };
            Items.Add(prop);
            return prop;
        }

        public IEnumerator GetEnumerator() => Items.ToList().GetEnumerator();
    }

    public class ListObject
    {
        public string Name { get; set; }
        public Range Range { get; internal set; }
    }

    public class ListObjects
    {
        static int s_count;
        readonly Worksheet m_ws;

        internal ListObjects(Worksheet ws) { m_ws = ws; }

        public ListObject Add(XlListObjectSourceType SourceType = XlListObjectSourceType.xlSrcRange, object Source = null, object LinkSource = null,
            XlYesNoGuess XlListObjectHasHeaders = XlYesNoGuess.xlGuess, object Destination = null)
        {
            var range = Source as Range ?? m_ws.UsedRange;
            var list = new ListObject { Name = "Table" + ++s_count, Range = range };
            m_ws.Parent.Names.Add(list.Name, range);
            return list;
        }
    }

    public class PivotCaches
    {
        readonly Workbook m_wb;

        internal PivotCaches(Workbook wb) { m_wb = wb; }

        public PivotCache Create(XlPivotTableSourceType SourceType, object SourceData = null, object Version = null) =>
            new PivotCache { Source = SourceData as Range ?? m_wb.Names.Item(Convert.ToString(SourceData)).RefersToRange };
    }

    public class PivotTable
    {
        public string Name { get; internal set; }
        public Range TableRange1 { get; internal set; }
    }

    public class PivotCache
    {
        internal Range Source;

        public PivotTable CreatePivotTable(object TableDestination, object TableName = null, object ReadData = null, object DefaultVersion = null)
        {
            var destination = (Range)TableDestination;
            var header = Source.Rows[1];
            var target = destination.Resize[1, header.Columns.Count];
            target.Value2 = header.Value2;
            return new PivotTable { Name = TableName as string ?? "PivotTable1", TableRange1 = target };
        }
    }

    public class ChartArea
    {
        internal Chart Chart;

        public void Clear() => Chart.Cleared = true;
    }

    public class Chart
    {
        string m_password;

        internal Chart(Workbook wb) { Parent = wb; }

        internal bool Cleared;
        public Workbook Parent { get; }
        public string Name { get; set; }
        public XlSheetVisibility Visible { get; set; } = XlSheetVisibility.xlSheetVisible;
        public ChartArea ChartArea => new ChartArea { Chart = this };
        public bool ProtectContents { get; private set; }
        public bool ProtectDrawingObjects { get; private set; }
        public bool ProtectionMode { get; private set; }

        public void Activate()
        {
            Parent.Activate();
            Parent.Active = this;
            Parent.Application.OnSheetActivate(this);
        }

        public void Delete() => Parent.Sheets.Remove(this);

        public void Copy(object Before = null, object After = null) => new Sheets(Parent, new object[] { this }).Copy(Before, After);

        public void Protect(object Password = null, object DrawingObjects = null, object Contents = null, object Scenarios = null, object UserInterfaceOnly = null)
        {
            m_password = Password as string;
            ProtectDrawingObjects = DrawingObjects as bool? ?? true;
            ProtectContents = Contents as bool? ?? true;
            ProtectionMode = UserInterfaceOnly as bool? ?? false;
        }

        public void Unprotect(object Password = null)
        {
            if (!string.IsNullOrEmpty(m_password) && m_password != Password as string)
                throw new COMException("The password you supplied is not correct.");
            ProtectContents = ProtectDrawingObjects = ProtectionMode = false;
        }
    }
}
