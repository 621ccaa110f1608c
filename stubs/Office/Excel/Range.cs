// Stand-in for the Excel Range object (with Font, Comment and their shapes): areas of cells on a worksheet, A1 addresses, values and formulas.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlReferenceStyle { xlA1 = 1, xlR1C1 = -4150 }
    public enum XlCellType { xlCellTypeFormulas = -4123, xlCellTypeConstants = 2, xlCellTypeBlanks = 4, xlCellTypeLastCell = 11 }
    public enum XlPictureAppearance { xlScreen = 1, xlPrinter = 2 }
    public enum XlCopyPictureFormat { xlPicture = -4147, xlBitmap = 2 }
    public enum XlThemeColor { xlThemeColorDark1 = 1, xlThemeColorLight1 = 2, xlThemeColorAccent1 = 5, xlThemeColorAccent2 = 6 }
    public enum XlInsertShiftDirection { xlShiftDown = -4121, xlShiftToRight = -4161 }
    public enum XlDeleteShiftDirection { xlShiftUp = -4162, xlShiftToLeft = -4159 }

    public enum XlLineStyle { xlContinuous = 1, xlDash = -4115, xlLineStyleNone = -4142 }
    public enum XlBorderWeight { xlThin = 2, xlMedium = -4138, xlThick = 4 }
    public enum XlColorIndex { xlColorIndexAutomatic = -4105, xlColorIndexNone = -4142 }

    internal enum RangeKind { Cells, Rows, Columns }

    internal struct Area
    {
        public int R1, C1, R2, C2;

        public Area(int r1, int c1, int r2, int c2) { R1 = Math.Min(r1, r2); C1 = Math.Min(c1, c2); R2 = Math.Max(r1, r2); C2 = Math.Max(c1, c2); }

        public int Rows => R2 - R1 + 1;
        public int Columns => C2 - C1 + 1;
        public bool Contains(int r, int c) => r >= R1 && r <= R2 && c >= C1 && c <= C2;
        public bool EntireRows => C1 == 1 && C2 == Worksheet.MaxColumns;
        public bool EntireColumns => R1 == 1 && R2 == Worksheet.MaxRows;
    }

    public class Range : IEnumerable
    {
        internal readonly Worksheet Sheet;
        internal readonly List<Area> Areas;
        internal readonly RangeKind Kind;

        internal Range(Worksheet ws, int r1, int c1, int r2, int c2, RangeKind kind = RangeKind.Cells) : this(ws, new List<Area> { new Area(r1, c1, r2, c2) }, kind) { }

        internal Range(Worksheet ws, List<Area> areas, RangeKind kind = RangeKind.Cells)
        {
            if (areas.Any(a => a.R1 < 1 || a.C1 < 1 || a.R2 > Worksheet.MaxRows || a.C2 > Worksheet.MaxColumns))
                throw new COMException("The range lies outside the worksheet.");
            Sheet = ws;
            Areas = areas;
            Kind = kind;
        }

        Area First => Areas[0];

        public Application Application => Sheet.Application;
        public Worksheet Worksheet => Sheet;
        public Worksheet Parent => Sheet;
        public int Row => First.R1;
        public int Column => First.C1;
        public Range Cells => new Range(Sheet, Areas);
        public Range Rows => new Range(Sheet, Areas, RangeKind.Rows);
        public Range Columns => new Range(Sheet, Areas, RangeKind.Columns);
        public Range EntireRow => new Range(Sheet, Areas.Select(a => new Area(a.R1, 1, a.R2, Worksheet.MaxColumns)).ToList());
        public Range EntireColumn => new Range(Sheet, Areas.Select(a => new Area(1, a.C1, Worksheet.MaxRows, a.C2)).ToList());
        public Font Font => new Font(this);
        public Comment Comment => At(Row, Column, false)?.Comment;

        public int Count => Kind == RangeKind.Rows ? First.Rows : Kind == RangeKind.Columns ? First.Columns
            : (int)Math.Min(int.MaxValue, Areas.Sum(a => (long)a.Rows * a.Columns));

        public dynamic this[object RowIndex, object ColumnIndex = null]
        {
            get
            {
                int i = Convert.ToInt32(RowIndex) - 1;
                if (Kind == RangeKind.Rows)
                    return new Range(Sheet, First.R1 + i, First.C1, First.R1 + i, First.C2, RangeKind.Rows);
                if (Kind == RangeKind.Columns)
                    return new Range(Sheet, First.R1, First.C1 + i, First.R2, First.C1 + i, RangeKind.Columns);
                if (ColumnIndex == null || ColumnIndex is System.Reflection.Missing)
                    return CellAt(First.R1 + i / First.Columns, First.C1 + i % First.Columns);
                return CellAt(First.R1 + i, First.C1 + Convert.ToInt32(ColumnIndex) - 1);
            }
        }

        internal Range CellAt(int row, int column) => new Range(Sheet, row, column, row, column);

        public IndexedProperty<Range> Offset => new IndexedProperty<Range>(a =>
            new Range(Sheet, Areas.Select(x => new Area(x.R1 + Int(a[0]), x.C1 + Int(a[1]), x.R2 + Int(a[0]), x.C2 + Int(a[1]))).ToList(), Kind));

        public IndexedProperty<Range> Resize => new IndexedProperty<Range>(a =>
            new Range(Sheet, First.R1, First.C1, First.R1 + (a[0] == null ? First.Rows : Int(a[0])) - 1, First.C1 + (a[1] == null ? First.Columns : Int(a[1])) - 1, Kind));

        public IndexedProperty<string> Address => new IndexedProperty<string>(a => GetAddress(a[0] as bool? ?? true, a[1] as bool? ?? true,
            a[2] is XlReferenceStyle s ? s : XlReferenceStyle.xlA1, a[3] as bool? ?? false));

        static int Int(object value) => value == null ? 0 : Convert.ToInt32(value);

        internal static string ColumnName(int column)
        {
            var name = string.Empty;
            for (; column > 0; column = (column - 1) / 26)
                name = (char)('A' + (column - 1) % 26) + name;
            return name;
        }

        string GetAddress(bool rowAbs, bool colAbs, XlReferenceStyle style, bool external)
        {
            string r = rowAbs ? "$" : string.Empty, c = colAbs ? "$" : string.Empty;
            Func<int, int, string> cell = (row, col) => style == XlReferenceStyle.xlR1C1 ? "R" + row + "C" + col : c + ColumnName(col) + r + row;
            var text = string.Join(",", Areas.Select(a =>
                a.EntireRows && style == XlReferenceStyle.xlA1 ? r + a.R1 + ":" + r + a.R2
                : a.EntireColumns && style == XlReferenceStyle.xlA1 ? c + ColumnName(a.C1) + ":" + c + ColumnName(a.C2)
                : a.Rows * a.Columns == 1 ? cell(a.R1, a.C1) : cell(a.R1, a.C1) + ":" + cell(a.R2, a.C2)));
            return external ? "[" + Sheet.Parent.Name + "]" + Sheet.Name + "!" + text : text;
        }

        internal string AddressExternal() => (Regex.IsMatch(Sheet.Name, @"^\w+$") ? Sheet.Name : "'" + Sheet.Name.Replace("'", "''") + "'") + "!" + GetAddress(true, true, XlReferenceStyle.xlA1, false);

        static readonly Regex s_part = new Regex(@"^(?:(?:'(?<s>(?:[^']|'')+)'|(?<s>[^!']+))!)?(?:\$?(?<c1>[A-Z]{1,3})\$?(?<r1>\d+)(?::\$?(?<c2>[A-Z]{1,3})\$?(?<r2>\d+))?|\$?(?<r1>\d+):\$?(?<r2>\d+)|\$?(?<c1>[A-Z]{1,3}):\$?(?<c2>[A-Z]{1,3}))$", RegexOptions.IgnoreCase);

        static int ColumnNumber(string name) => name.ToUpperInvariant().Aggregate(0, (n, ch) => n * 26 + ch - 'A' + 1);

        internal static Range Parse(Workbook wb, Worksheet sheet, string text)
        {
            var areas = new List<Area>();
            Worksheet target = null;
            foreach (var part in FormulaEngine.SplitArgs(text.Trim(), wb.Application.ListSeparator[0]))
            {
                var m = s_part.Match(part.Trim());
                if (!m.Success)
                {
                    var name = sheet?.Names.Items.FirstOrDefault(n => string.Equals(n.Key, part, StringComparison.OrdinalIgnoreCase))
                        ?? wb.Names.Items.FirstOrDefault(n => string.Equals(n.Key, part, StringComparison.OrdinalIgnoreCase));
                    if (name == null)
                        return null;
                    var named = ((Name)name).RefersToRange;
                    target = named.Sheet;
                    areas.AddRange(named.Areas);
                    continue;
                }
                target = m.Groups["s"].Success ? wb.Sheets[m.Groups["s"].Value.Replace("''", "'")] as Worksheet : target ?? sheet;
                int r1 = m.Groups["r1"].Success ? int.Parse(m.Groups["r1"].Value) : 1, r2 = m.Groups["r2"].Success ? int.Parse(m.Groups["r2"].Value) : m.Groups["c2"].Success ? Worksheet.MaxRows : r1;
                int c1 = m.Groups["c1"].Success ? ColumnNumber(m.Groups["c1"].Value) : 1, c2 = m.Groups["c2"].Success ? ColumnNumber(m.Groups["c2"].Value) : m.Groups["r2"].Success && !m.Groups["c1"].Success ? Worksheet.MaxColumns : c1;
                areas.Add(new Area(r1, c1, r2, c2));
            }
            return target == null ? null : new Range(target, areas);
        }

        internal static Range Combine(IEnumerable<Range> ranges)
        {
            var list = ranges.Where(r => r != null).ToList();
            return new Range(list[0].Sheet, list.SelectMany(r => r.Areas).ToList());
        }

        internal Range Bounds() => new Range(Sheet, Areas.Min(a => a.R1), Areas.Min(a => a.C1), Areas.Max(a => a.R2), Areas.Max(a => a.C2));

        internal Range IntersectWith(Range other)
        {
            if (other == null || other.Sheet != Sheet)
                return null;
            var areas = (from a in Areas
                         from b in other.Areas
                         let x = new Area(Math.Max(a.R1, b.R1), Math.Max(a.C1, b.C1), Math.Min(a.R2, b.R2), Math.Min(a.C2, b.C2))
                         where Math.Max(a.R1, b.R1) <= Math.Min(a.R2, b.R2) && Math.Max(a.C1, b.C1) <= Math.Min(a.C2, b.C2)
                         select x).ToList();
            return areas.Count == 0 ? null : new Range(Sheet, areas);
        }

        internal IEnumerable<(int Row, int Column)> Positions() =>
            from a in Areas from r in Enumerable.Range(a.R1, a.Rows) from c in Enumerable.Range(a.C1, a.Columns) select (r, c);

        internal IEnumerable<KeyValuePair<long, Cell>> StoredCells() =>
            Sheet.CellStore.Where(e => Areas.Any(a => a.Contains(Worksheet.RowOf(e.Key), Worksheet.ColumnOf(e.Key)))).ToList();

        internal Cell At(int row, int column, bool create) => Sheet.GetCell(row, column, create);

        public IEnumerator GetEnumerator()
        {
            if (Kind == RangeKind.Rows)
                return Areas.SelectMany(a => Enumerable.Range(a.R1, a.Rows).Select(r => new Range(Sheet, r, a.C1, r, a.C2, RangeKind.Rows))).GetEnumerator();
            if (Kind == RangeKind.Columns)
                return Areas.SelectMany(a => Enumerable.Range(a.C1, a.Columns).Select(c => new Range(Sheet, a.R1, c, a.R2, c, RangeKind.Columns))).GetEnumerator();
            return Positions().Select(p => CellAt(p.Row, p.Column)).GetEnumerator();
        }

        object[,] Block(Func<Cell, object> read)
        {
            var result = (object[,])Array.CreateInstance(typeof(object), new[] { First.Rows, First.Columns }, new[] { 1, 1 });
            foreach (var e in StoredCells())
            {
                int r = Worksheet.RowOf(e.Key), c = Worksheet.ColumnOf(e.Key);
                if (First.Contains(r, c))
                    result[r - First.R1 + 1, c - First.C1 + 1] = read(e.Value);
            }
            if (read(new Cell()) != null)
                for (int r = 1; r <= First.Rows; r++)
                    for (int c = 1; c <= First.Columns; c++)
                        result[r, c] = result[r, c] ?? read(new Cell());
            return result;
        }

        object Get(Func<Cell, object> read) => First.Rows * First.Columns == 1 ? read(At(Row, Column, false) ?? new Cell()) : Block(read);

        void Set(object value, Action<Cell, object> write)
        {
            if (value is Array array && array.Rank == 2)
            {
                int r0 = array.GetLowerBound(0), c0 = array.GetLowerBound(1);
                for (int r = 0; r < Math.Min(array.GetLength(0), First.Rows); r++)
                    for (int c = 0; c < Math.Min(array.GetLength(1), First.Columns); c++)
                        write(At(First.R1 + r, First.C1 + c, true), array.GetValue(r0 + r, c0 + c));
            }
            else
                foreach (var p in Positions())
                    write(At(p.Row, p.Column, true), value);
            foreach (var p in Positions().Take(100000))
            {
                var cell = At(p.Row, p.Column, false);
                if (cell?.Formula != null)
                    cell.Value = FormulaEngine.Evaluate(Sheet, p.Row, p.Column, cell.Formula);
            }
            Changed();
        }

        void Changed()
        {
            Sheet.Parent.Saved = false;
            Application.OnSheetChange(Sheet, this);
        }

        static void Input(Cell cell, object value)
        {
            var text = value as string;
            double number;
            cell.Formula = text != null && text.StartsWith("=") && text.Length > 1 ? text : null;
            cell.Value = cell.Formula != null || text == string.Empty ? null
                : text != null && double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number) && cell.NumberFormat != "@" ? number
                : value is IConvertible && !(value is string || value is bool || value is DateTime || value is char) ? Convert.ToDouble(value) : value;
        }

        static object Value2Of(Cell cell) => cell.Value is DateTime d ? d.ToOADate() : cell.Value;

        public dynamic Value
        {
            get => Get(c => c.Value);
            set => Set((object)value, Input);
        }

        public dynamic Value2
        {
            get => Get(Value2Of);
            set => Set((object)value, Input);
        }

        public dynamic Formula
        {
            get => Get(c => c.Formula ?? (c.Value == null ? string.Empty : Workbook.Text(Value2Of(c))));
            set => Set((object)value, Input);
        }

        /// <summary>
        /// FormulaLocal is the same as Formula in this stub, unlike Excel, which uses the user's
        /// language and list separator for function names and arguments.
        /// </summary>
        public dynamic FormulaLocal
        {
            get => Formula;
            set => Formula = value;
        }

        /// <summary>
        /// For a range of several cells, the getter gives an array of each cell's flag in this
        /// stub, unlike Excel, which gives one Boolean when all cells agree and null when they are
        /// mixed.
        /// </summary>
        public object Locked
        {
            get => Get(c => c.Locked);
            set
            {
                foreach (var p in Positions().Take(2000000))
                    At(p.Row, p.Column, true).Locked = Convert.ToBoolean(value);
            }
        }

        /// <summary>
        /// Only the line style and weight are stored, as text, and the ColorIndex and Color
        /// arguments are ignored in this stub, unlike Excel, which draws a border of that colour
        /// around the range.
        /// </summary>
        public object BorderAround(object LineStyle = null, XlBorderWeight Weight = XlBorderWeight.xlThin, XlColorIndex ColorIndex = XlColorIndex.xlColorIndexAutomatic, object Color = null)
        {
            foreach (var p in Positions().Take(100000))
                At(p.Row, p.Column, true).Border = LineStyle + " " + Weight;
            return true;
        }

        /// <summary>
        /// AutoFit does nothing in this stub and just returns true, unlike Excel, which resizes the
        /// columns or rows to fit their contents.
        /// </summary>
        public object AutoFit() => true;

        /// <summary>
        /// The value is converted with the current culture and NumberFormat is ignored in this
        /// stub, unlike Excel, which returns the text as displayed with the cell's number format.
        /// </summary>
        public string Text => Convert.ToString(Get(c => c.Value), CultureInfo.CurrentCulture);

        public object HasFormula
        {
            get
            {
                var flags = Positions().Take(100000).Select(p => At(p.Row, p.Column, false)?.Formula != null).Distinct().ToList();
                return flags.Count == 1 ? (object)flags[0] : null;
            }
        }

        /// <summary>
        /// For a range of several cells, the getter gives an array of formats in this stub, unlike
        /// Excel, which gives one format string when all cells share it and null when they differ.
        /// </summary>
        public object NumberFormat
        {
            get => Get(c => c.NumberFormat);
            set
            {
                // Whole columns keep their format for the cells they get later, as Excel does, rather than in every row.
                if (Areas.All(a => a.EntireColumns))
                {
                    foreach (var a in Areas)
                        for (int c = a.C1; c <= a.C2; c++)
                            Sheet.ColumnFormats[c] = Convert.ToString(value);
                    foreach (var e in StoredCells())
                        e.Value.NumberFormat = Convert.ToString(value);
                    return;
                }
                foreach (var p in Positions().Take(2000000))
                    At(p.Row, p.Column, true).NumberFormat = Convert.ToString(value);
            }
        }

        public object Hidden
        {
            get => Kind == RangeKind.Columns || First.EntireColumns ? Sheet.HiddenColumns.Contains(Column) : Sheet.HiddenRows.Contains(Row);
            set
            {
                bool columns = Kind == RangeKind.Columns || First.EntireColumns;
                foreach (var a in Areas)
                    foreach (var i in columns ? Enumerable.Range(a.C1, a.Columns) : Enumerable.Range(a.R1, a.Rows))
                        if (Convert.ToBoolean(value)) (columns ? Sheet.HiddenColumns : Sheet.HiddenRows).Add(i);
                        else (columns ? Sheet.HiddenColumns : Sheet.HiddenRows).Remove(i);
            }
        }

        public Comment AddComment(object Text = null)
        {
            var cell = At(Row, Column, true);
            if (cell.Comment != null)
                throw new COMException("The cell already has a comment.");
            cell.Comment = new Comment(Text as string ?? string.Empty) { Owner = cell };
            return cell.Comment;
        }

        public void ClearComments()
        {
            foreach (var e in StoredCells())
                e.Value.Comment = null;
        }

        public object Clear()
        {
            foreach (var e in StoredCells())
                Sheet.CellStore.Remove(e.Key);
            Changed();
            return true;
        }

        public object ClearContents()
        {
            foreach (var e in StoredCells())
                e.Value.Value = e.Value.Formula = null;
            Changed();
            return true;
        }

        /// <summary>
        /// Blanks is handled like Constants in this stub, returning cells with values, unlike
        /// Excel, which returns the empty cells; the Value argument is ignored.
        /// </summary>
        public Range SpecialCells(XlCellType Type, object Value = null)
        {
            if (Type == XlCellType.xlCellTypeLastCell)
            {
                var used = Sheet.UsedRange;
                return CellAt(used.Areas[0].R2, used.Areas[0].C2);
            }
            var cells = StoredCells().Where(e => Type == XlCellType.xlCellTypeFormulas ? e.Value.Formula != null : e.Value.Formula == null && e.Value.Value != null)
                .Select(e => new Area(Worksheet.RowOf(e.Key), Worksheet.ColumnOf(e.Key), Worksheet.RowOf(e.Key), Worksheet.ColumnOf(e.Key))).ToList();
            if (cells.Count == 0)
                throw new COMException("No cells were found.");
            return new Range(Sheet, cells);
        }

        public object Select()
        {
            Sheet.Activate();
            Sheet.Selection = this;
            Sheet.ActiveCell = CellAt(Row, Column);
            Application.OnSelectionChange(Sheet, this);
            return true;
        }

        public object Activate()
        {
            if (Count != 1 || Sheet.Selection.IntersectWith(this) == null)
                return Select();
            Sheet.ActiveCell = this;
            return true;
        }

        bool Shift(object shift, bool insert) => shift != null ? shift.Equals(XlInsertShiftDirection.xlShiftDown) || shift.Equals(XlDeleteShiftDirection.xlShiftUp)
            : First.EntireRows || !First.EntireColumns && First.Rows <= First.Columns;

        /// <summary>
        /// CopyOrigin is ignored in this stub, unlike Excel, which copies formatting into the new
        /// cells from the cells next to them.
        /// </summary>
        public object Insert(object Shift = null, object CopyOrigin = null)
        {
            bool down = this.Shift(Shift, true);
            Move(down, true);
            var a = First;
            Areas[0] = down ? new Area(a.R1 + a.Rows, a.C1, a.R2 + a.Rows, a.C2) : new Area(a.R1, a.C1 + a.Columns, a.R2, a.C2 + a.Columns);
            return true;
        }

        public object Delete(object Shift = null)
        {
            bool down = this.Shift(Shift, false);
            foreach (var e in StoredCells())
                Sheet.CellStore.Remove(e.Key);
            Move(down, false);
            return true;
        }

        void Move(bool rows, bool insert)
        {
            var a = First;
            int n = rows ? a.Rows : a.Columns;
            var moved = Sheet.CellStore.Where(e => rows
                ? Worksheet.RowOf(e.Key) >= a.R1 && Worksheet.ColumnOf(e.Key) >= a.C1 && Worksheet.ColumnOf(e.Key) <= a.C2
                : Worksheet.ColumnOf(e.Key) >= a.C1 && Worksheet.RowOf(e.Key) >= a.R1 && Worksheet.RowOf(e.Key) <= a.R2).ToList();
            foreach (var e in moved)
                Sheet.CellStore.Remove(e.Key);
            foreach (var e in moved)
            {
                int r = Worksheet.RowOf(e.Key) + (rows ? (insert ? n : -n) : 0), c = Worksheet.ColumnOf(e.Key) + (rows ? 0 : insert ? n : -n);
                if (r <= Worksheet.MaxRows && c <= Worksheet.MaxColumns)
                    Sheet.CellStore[Worksheet.Key(r, c)] = e.Value;
            }
            Changed();
        }

        /// <summary>
        /// With no destination, this stub only sets CutCopyMode and puts nothing on the clipboard,
        /// unlike Excel, which copies the range to the clipboard.
        /// </summary>
        public object Copy(object Destination = null)
        {
            var target = Destination as Range;
            if (target == null)
            {
                Application.CutCopyMode = XlCutCopyMode.xlCopy;
                return true;
            }
            var a = First;
            int dr = target.Row - a.R1, dc = target.Column - a.C1;
            var source = StoredCells().Where(e => a.Contains(Worksheet.RowOf(e.Key), Worksheet.ColumnOf(e.Key))).ToList();
            var shape = new Area(a.R1 + dr, a.C1 + dc, Math.Min(Worksheet.MaxRows, a.R2 + dr), Math.Min(Worksheet.MaxColumns, a.C2 + dc));
            foreach (var e in target.Sheet.CellStore.Where(e => shape.Contains(Worksheet.RowOf(e.Key), Worksheet.ColumnOf(e.Key))).ToList())
                target.Sheet.CellStore.Remove(e.Key);
            foreach (var e in source)
            {
                var cell = e.Value.Clone();
                if (cell.Formula != null)
                    cell.Formula = FormulaEngine.Move(cell.Formula, dr, dc);
                target.Sheet.CellStore[Worksheet.Key(Worksheet.RowOf(e.Key) + dr, Worksheet.ColumnOf(e.Key) + dc)] = cell;
            }
            new Range(target.Sheet, new List<Area> { shape }).Set(null, (c, v) => { });
            return true;
        }

        /// <summary>
        /// This stub ignores Appearance and Format and draws plain grey grid cells with each value
        /// in a fixed font, up to 200 rows and 50 columns. Excel instead copies a picture of the
        /// range as it is shown, with its formatting.
        /// </summary>
        public object CopyPicture(XlPictureAppearance Appearance = XlPictureAppearance.xlScreen, XlCopyPictureFormat Format = XlCopyPictureFormat.xlPicture)
        {
            var a = First;
            int rows = Math.Min(a.Rows, 200), cols = Math.Min(a.Columns, 50);
            using (var bitmap = new Bitmap(cols * 64 + 1, rows * 20 + 1))
            using (var g = Graphics.FromImage(bitmap))
            using (var font = new System.Drawing.Font(FontFamily.GenericSansSerif, 8))
            {
                g.Clear(Color.White);
                for (int r = 0; r < rows; r++)
                    for (int c = 0; c < cols; c++)
                    {
                        g.DrawRectangle(Pens.LightGray, c * 64, r * 20, 64, 20);
                        g.DrawString(Convert.ToString(At(a.R1 + r, a.C1 + c, false)?.Value), font, Brushes.Black, new RectangleF(c * 64 + 2, r * 20 + 3, 62, 16));
                    }
                System.Windows.Forms.Clipboard.SetImage(bitmap);
            }
            return true;
        }
    }

    public class Font
    {
        readonly Range m_range;
        internal object m_size = 11d, m_bold = false, m_italic = false, m_underline = false, m_color = 0d, m_themeColor, m_name = "Calibri";

        internal Font() { }

        internal Font(Range range) { m_range = range; }

        internal bool IsDefault => Equals(m_size, 11d) && Equals(m_bold, false) && Equals(m_italic, false) && Equals(m_underline, false) && m_themeColor == null;

        internal Font Clone() => (Font)MemberwiseClone();

        Font Source => m_range?.At(m_range.Row, m_range.Column, false)?.Font ?? this;

        void Apply(Action<Font> write)
        {
            if (m_range == null)
                write(this);
            else
                foreach (var p in m_range.Positions().Take(2000000))
                    write(m_range.At(p.Row, p.Column, true).Font);
        }

        public object Size { get => Source.m_size; set => Apply(f => f.m_size = Convert.ToDouble(value)); }
        public object Bold { get => Source.m_bold; set => Apply(f => f.m_bold = Convert.ToBoolean(value)); }
        public object Italic { get => Source.m_italic; set => Apply(f => f.m_italic = Convert.ToBoolean(value)); }
        public object Underline { get => Source.m_underline; set => Apply(f => f.m_underline = Convert.ToBoolean(value)); }
        public object Color { get => Source.m_color; set => Apply(f => f.m_color = Convert.ToDouble(value)); }
        public object ThemeColor { get => Source.m_themeColor; set => Apply(f => f.m_themeColor = value); }
        public object Name { get => Source.m_name; set => Apply(f => f.m_name = Convert.ToString(value)); }

        internal XAttribute ToXml() => IsDefault ? null : new XAttribute("Font", string.Join(";", m_size, m_bold, m_italic, m_underline));

        internal void FromXml(XElement e)
        {
            var parts = ((string)e.Attribute("Font"))?.Split(';');
            if (parts == null)
                return;
            m_size = double.Parse(parts[0]);
            m_bold = bool.Parse(parts[1]);
            m_italic = bool.Parse(parts[2]);
            m_underline = bool.Parse(parts[3]);
        }
    }

    public class Characters
    {
        public Font Font { get; } = new Font();
    }

    public class TextFrame
    {
        /// <summary>
        /// Each call gives a new Characters with its own Font, so formatting set through it never
        /// reaches the comment in this stub, unlike Excel, which formats that part of the comment
        /// text.
        /// </summary>
        public Characters Characters(object Start = null, object Length = null) => new Characters();
    }

    public class Shape
    {
        public float Width { get; set; } = 96;
        public float Height { get; set; } = 55;
        public bool Visible { get; set; }
        public TextFrame TextFrame { get; } = new TextFrame();
    }

    public class Comment
    {
        string m_text;

        internal Comment(string text) { m_text = text; }

        internal Comment Clone() => new Comment(m_text);

        public Shape Shape { get; } = new Shape();
        public bool Visible { get => Shape.Visible; set => Shape.Visible = value; }

        public string Text(object Text = null, object Start = null, object Overwrite = null)
        {
            if (Text is string text)
            {
                int start = Math.Min(m_text.Length, Start == null ? 0 : Convert.ToInt32(Start) - 1);
                m_text = Start == null || Overwrite as bool? == true ? m_text.Substring(0, start) + text : m_text.Insert(start, text);
            }
            return m_text;
        }

        internal Cell Owner;

        public void Delete()
        {
            if (Owner?.Comment == this)
                Owner.Comment = null;
        }
    }
}
