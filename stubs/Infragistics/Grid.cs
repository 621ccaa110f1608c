// Stand-in for Infragistics.Win.UltraWinGrid (not available here): a grid on DataGridView with column sizing, value lists and row filters.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinGrid
{
    public enum AutoFitStyle { None, ResizeAllColumns, ExtendLastColumn }
    public enum PerformAutoSizeType { None, VisibleRows, AllRowsInBand }
    public enum FilterComparisionOperator { Equals, NotEquals, LessThan, LessThanOrEqualTo, GreaterThan, GreaterThanOrEqualTo, Like, NotLike, StartsWith, DoesNotStartWith, EndsWith, DoesNotEndWith, Contains, DoesNotContain }

    public class FilterRowEventArgs : EventArgs
    {
        public FilterRowEventArgs(UltraGridRow row, bool rowFilteredOut)
        {
            Row = row;
            RowFilteredOut = rowFilteredOut;
        }

        public UltraGridRow Row { get; }
        public bool RowFilteredOut { get; set; }
    }

    public delegate void FilterRowEventHandler(object sender, FilterRowEventArgs e);

    public class UltraGrid : DataGridView
    {
        public UltraGrid()
        {
            DisplayLayout = new UltraGridLayout(this);
            AllowUserToAddRows = false;
        }

        public event FilterRowEventHandler FilterRow;

        public UltraGridLayout DisplayLayout { get; }
        public new RowsCollection Rows { get { return new RowsCollection(DisplayLayout.Bands[0]); } }

        /// <summary>
        /// Shows the rows every column filter lets through (columns combine with AND); FilterRow may overrule each row.
        /// The bound list's current position first moves to a row that stays; when no row stays, that row remains shown.
        /// </summary>
        internal void ApplyFilters()
        {
            var band = DisplayLayout.Bands[0];
            var shown = new List<KeyValuePair<UltraGridRow, bool>>();
            foreach (var row in Rows)
            {
                bool pass = true;
                foreach (ColumnFilter filter in band.ColumnFilters)
                    foreach (var condition in filter.FilterConditions)
                        pass &= condition.MeetsCriteria(row);
                var args = new FilterRowEventArgs(row, !pass);
                FilterRow?.Invoke(this, args);
                shown.Add(new KeyValuePair<UltraGridRow, bool>(row, !args.RowFilteredOut));
            }
            var manager = DataSource == null || BindingContext == null ? null : BindingContext[DataSource, DataMember] as CurrencyManager;
            var first = shown.Find(pair => pair.Value).Key;
            if (manager != null && first != null) manager.Position = first.GridRow.Index;
            CurrentCell = null;
            foreach (var pair in shown)
                pair.Key.GridRow.Visible = pair.Value || (manager != null && manager.Position == pair.Key.GridRow.Index);
        }
    }

    public class UltraGridLayout
    {
        readonly UltraGrid m_grid;
        AutoFitStyle m_autoFitStyle;

        internal UltraGridLayout(UltraGrid grid)
        {
            m_grid = grid;
            Bands = new List<UltraGridBand> { new UltraGridBand(grid, this) };
        }

        public ValueListsCollection ValueLists { get; } = new ValueListsCollection();
        public List<UltraGridBand> Bands { get; }

        public AutoFitStyle AutoFitStyle
        {
            get { return m_autoFitStyle; }
            set
            {
                m_autoFitStyle = value;
                m_grid.AutoSizeColumnsMode = value == AutoFitStyle.ResizeAllColumns ? DataGridViewAutoSizeColumnsMode.Fill : DataGridViewAutoSizeColumnsMode.None;
                var columns = Bands[0].Columns;
                if (value == AutoFitStyle.ExtendLastColumn && columns.Count > 0) columns[columns.Count - 1].GridColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            }
        }
    }

    public class UltraGridBand
    {
        readonly Dictionary<DataGridViewColumn, UltraGridColumn> m_columns = new Dictionary<DataGridViewColumn, UltraGridColumn>();

        internal UltraGridBand(UltraGrid grid, UltraGridLayout layout)
        {
            Grid = grid;
            Layout = layout;
            ColumnFilters = new ColumnFiltersCollection(this);
        }

        internal UltraGrid Grid { get; }
        public UltraGridLayout Layout { get; }
        public ColumnFiltersCollection ColumnFilters { get; }
        public ColumnsCollection Columns { get { return new ColumnsCollection(this); } }

        internal UltraGridColumn Wrap(DataGridViewColumn column)
        {
            if (!m_columns.TryGetValue(column, out var wrapped)) m_columns[column] = wrapped = new UltraGridColumn(this, column);
            return wrapped;
        }
    }

    public class ColumnsCollection : IEnumerable<UltraGridColumn>
    {
        readonly UltraGridBand m_band;

        internal ColumnsCollection(UltraGridBand band)
        {
            m_band = band;
        }

        public int Count { get { return m_band.Grid.Columns.Count; } }
        public UltraGridColumn this[int index] { get { return m_band.Wrap(m_band.Grid.Columns[index]); } }
        public UltraGridColumn this[string key] { get { return m_band.Wrap(m_band.Grid.Columns[key]); } }

        public IEnumerator<UltraGridColumn> GetEnumerator()
        {
            for (int i = 0; i < Count; i++) yield return this[i];
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class ColumnHeader
    {
        readonly DataGridViewColumn m_column;

        internal ColumnHeader(DataGridViewColumn column)
        {
            m_column = column;
        }

        public string Caption { get { return m_column.HeaderText; } set { m_column.HeaderText = value; } }
    }

    public class UltraGridColumn
    {
        int m_minWidth, m_maxWidth;

        internal UltraGridColumn(UltraGridBand band, DataGridViewColumn column)
        {
            Band = band;
            GridColumn = column;
            Header = new ColumnHeader(column);
        }

        internal DataGridViewColumn GridColumn { get; }
        public UltraGridBand Band { get; }
        public ColumnHeader Header { get; }
        public string Key { get { return GridColumn.Name; } }
        public bool Hidden { get { return !GridColumn.Visible; } set { GridColumn.Visible = !value; } }

        public int Width
        {
            get { return GridColumn.Width; }
            set { GridColumn.Width = Math.Max(Math.Max(2, m_minWidth), m_maxWidth > 0 ? Math.Min(value, m_maxWidth) : value); }
        }

        public int MinWidth
        {
            get { return m_minWidth; }
            set
            {
                m_minWidth = value;
                GridColumn.MinimumWidth = Math.Max(2, value);
                Pin();
            }
        }

        /// <summary>0 means no limit.</summary>
        public int MaxWidth
        {
            get { return m_maxWidth; }
            set
            {
                m_maxWidth = value;
                if (value > 0 && GridColumn.Width > value) Width = value;
                Pin();
            }
        }

        void Pin()
        {
            // A column whose minimum and maximum meet keeps its width when the grid fits its columns.
            bool pinned = m_maxWidth > 0 && m_minWidth >= m_maxWidth;
            GridColumn.AutoSizeMode = pinned ? DataGridViewAutoSizeColumnMode.None : DataGridViewAutoSizeColumnMode.NotSet;
            GridColumn.Resizable = pinned ? DataGridViewTriState.False : DataGridViewTriState.NotSet;
        }

        public void PerformAutoResize(PerformAutoSizeType type, bool includeHeader)
        {
            if (type == PerformAutoSizeType.None) return;
            var mode = type == PerformAutoSizeType.VisibleRows
                ? (includeHeader ? DataGridViewAutoSizeColumnMode.DisplayedCells : DataGridViewAutoSizeColumnMode.DisplayedCellsExceptHeader)
                : (includeHeader ? DataGridViewAutoSizeColumnMode.AllCells : DataGridViewAutoSizeColumnMode.AllCellsExceptHeader);
            GridColumn.DataGridView.AutoResizeColumn(GridColumn.Index, mode);
            Width = GridColumn.Width;
        }
    }

    public class RowsCollection : IEnumerable<UltraGridRow>
    {
        internal RowsCollection(UltraGridBand band)
        {
            Band = band;
        }

        public UltraGridBand Band { get; }

        public IEnumerator<UltraGridRow> GetEnumerator()
        {
            foreach (DataGridViewRow row in ((DataGridView)Band.Grid).Rows)
                if (!row.IsNewRow) yield return new UltraGridRow(Band, row);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class UltraGridRow
    {
        internal UltraGridRow(UltraGridBand band, DataGridViewRow row)
        {
            Band = band;
            GridRow = row;
        }

        internal DataGridViewRow GridRow { get; }
        public UltraGridBand Band { get; }

        public IEnumerable<UltraGridCell> Cells
        {
            get
            {
                foreach (var column in Band.Columns) yield return new UltraGridCell(column, GridRow.Cells[column.GridColumn.Index].Value);
            }
        }
    }

    public class UltraGridCell
    {
        internal UltraGridCell(UltraGridColumn column, object value)
        {
            Column = column;
            Value = value;
        }

        public UltraGridColumn Column { get; }
        public object Value { get; }
    }

    public class ColumnFiltersCollection : IEnumerable
    {
        readonly UltraGridBand m_band;
        readonly Dictionary<UltraGridColumn, ColumnFilter> m_filters = new Dictionary<UltraGridColumn, ColumnFilter>();

        internal ColumnFiltersCollection(UltraGridBand band)
        {
            m_band = band;
        }

        public ColumnFilter this[UltraGridColumn column]
        {
            get
            {
                if (!m_filters.TryGetValue(column, out var filter)) m_filters[column] = filter = new ColumnFilter(column);
                return filter;
            }
        }

        public IEnumerator GetEnumerator()
        {
            foreach (var column in m_band.Columns) yield return this[column];
        }
    }

    public class ColumnFilter
    {
        internal ColumnFilter(UltraGridColumn column)
        {
            Column = column;
            FilterConditions = new FilterConditionsCollection(column);
        }

        public UltraGridColumn Column { get; }
        public FilterConditionsCollection FilterConditions { get; }
    }

    public class FilterConditionsCollection : IEnumerable<FilterCondition>
    {
        readonly UltraGridColumn m_column;
        readonly List<FilterCondition> m_conditions = new List<FilterCondition>();

        internal FilterConditionsCollection(UltraGridColumn column)
        {
            m_column = column;
        }

        public int Count { get { return m_conditions.Count; } }
        public FilterCondition this[int index] { get { return m_conditions[index]; } }

        /// <summary>The condition is copied onto this filter's column, so one condition can go on many columns.</summary>
        public FilterCondition Add(FilterCondition condition)
        {
            var bound = new FilterCondition(condition.ComparisionOperator, condition.CompareValue) { Column = m_column };
            m_conditions.Add(bound);
            m_column.Band.Grid.ApplyFilters();
            return bound;
        }

        public void Clear()
        {
            m_conditions.Clear();
            m_column.Band.Grid.ApplyFilters();
        }

        public IEnumerator<FilterCondition> GetEnumerator()
        {
            return m_conditions.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class FilterCondition
    {
        public FilterCondition(FilterComparisionOperator comparisionOperator, object compareValue)
        {
            ComparisionOperator = comparisionOperator;
            CompareValue = compareValue;
        }

        public FilterComparisionOperator ComparisionOperator { get; }
        public object CompareValue { get; }
        public UltraGridColumn Column { get; internal set; }

        /// <summary>Compares the row's cell in this condition's column with the value; text comparisons ignore case.</summary>
        public bool MeetsCriteria(UltraGridRow row)
        {
            if (Column == null) return true;
            var value = row.GridRow.Cells[Column.GridColumn.Index].Value;
            string text = Convert.ToString(value) ?? "", compare = Convert.ToString(CompareValue) ?? "";
            int order = value is IComparable comparable && CompareValue != null && value.GetType() == CompareValue.GetType()
                ? comparable.CompareTo(CompareValue) : string.Compare(text, compare, StringComparison.OrdinalIgnoreCase);
            switch (ComparisionOperator)
            {
                case FilterComparisionOperator.Equals: return order == 0;
                case FilterComparisionOperator.NotEquals: return order != 0;
                case FilterComparisionOperator.LessThan: return order < 0;
                case FilterComparisionOperator.LessThanOrEqualTo: return order <= 0;
                case FilterComparisionOperator.GreaterThan: return order > 0;
                case FilterComparisionOperator.GreaterThanOrEqualTo: return order >= 0;
                case FilterComparisionOperator.StartsWith: return text.StartsWith(compare, StringComparison.OrdinalIgnoreCase);
                case FilterComparisionOperator.DoesNotStartWith: return !text.StartsWith(compare, StringComparison.OrdinalIgnoreCase);
                case FilterComparisionOperator.EndsWith: return text.EndsWith(compare, StringComparison.OrdinalIgnoreCase);
                case FilterComparisionOperator.DoesNotEndWith: return !text.EndsWith(compare, StringComparison.OrdinalIgnoreCase);
                case FilterComparisionOperator.Contains: return text.IndexOf(compare, StringComparison.OrdinalIgnoreCase) >= 0;
                case FilterComparisionOperator.DoesNotContain: return text.IndexOf(compare, StringComparison.OrdinalIgnoreCase) < 0;
                default:
                    bool like = System.Text.RegularExpressions.Regex.IsMatch(text, "^" + System.Text.RegularExpressions.Regex.Escape(compare).Replace("\\*", ".*").Replace("\\?", ".") + "$", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    return ComparisionOperator == FilterComparisionOperator.Like ? like : !like;
            }
        }
    }
}
