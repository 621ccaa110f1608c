/*
 * Places a definition item on a sheet by type (report, cell, row or column), row, column, size and
 * per-axis absolute flags. From, To and Size are derived from Type, so Row and Column mean
 * different things for each type. The Contains overloads test nesting between bounds, Move shifts
 * items by relative offsets, and enumeration yields each index from From to To.
 */
using System;
using System.Collections.Generic;
using WelraTro.Reporting.Report.Excel;

namespace WelraTro.Reporting.Report.Definition
{
    public class ItemBounds : IItemRange
    {
        /// <summary>
        /// Starts at 1 so a new row or column item spans one index.
        /// </summary>
        int _size = 1;

        public ItemBounds()
        {
        }

        public ItemBounds(ItemBounds src)
            : this(src.Type, src.Row, src.Column, src.Size, src.AbsRow, src.AbsColumn)
        {
        }

        /// <summary>
        /// Type is set first because the Size setter checks it; for a cell the given size is
        /// dropped.
        /// </summary>
        public ItemBounds(DefinitionItemType type, int row, int column, int size, bool absRow = false, bool absColumn = false)
        {
            Type = type;
            Row = row;
            Column = column;
            Size = size;
            AbsColumn = absColumn;
            AbsRow = absRow;
        }

        protected ItemBounds(DefinitionItemType type)
        {
            Type = type;
        }

        public DefinitionItemType Type { get; set; }
        public virtual int Column { get; set; }
        public virtual int Row { get; set; }
        public bool AbsColumn { get; set; }
        public bool AbsRow { get; set; }

        public virtual int Size
        {
            // A cell always reads 1 and ignores writes.
            get { return Type == DefinitionItemType.Cell ? 1 : _size; }
            set
            {
                if (Type != DefinitionItemType.Cell)
                    _size = value;
            }
        }

        /// <summary>
        /// Uses Column for column items and Row for row items. Report and cell items read 0 and
        /// ignore writes.
        /// </summary>
        public virtual int From
        {
            get
            {
                switch (Type)
                {
                    case DefinitionItemType.Column:
                        return Column;
                    case DefinitionItemType.Row:
                        return Row;
                }
                return 0;
            }
            set
            {
                switch (Type)
                {
                    case DefinitionItemType.Column:
                        Column = value;
                        break;
                    case DefinitionItemType.Row:
                        Row = value;
                        break;
                }
            }
        }

        /// <summary>
        /// Inclusive last index: a column item at Column 3 with Size 2 has To 4. Report and cell
        /// items give 0.
        /// </summary>
        public virtual int To
        {
            get
            {
                switch (Type)
                {
                    case DefinitionItemType.Column:
                        return Column + Size - 1;
                    case DefinitionItemType.Row:
                        return Row + Size - 1;
                }
                return 0;
            }
            // The setter keeps the start position and changes Size so that the item ends at the
            // given index.
            set
            {
                switch (Type)
                {
                    case DefinitionItemType.Column:
                        Size = value - Column + 1;
                        break;
                    case DefinitionItemType.Row:
                        Size = value - Row + 1;
                        break;
                }
            }
        }

        public bool IsSingle
        {
            get { return From == To; }
        }

        /// <summary>
        /// Report items are never empty. Other items are empty only when both Row and Column are 0,
        /// so a column item at Column 2 with Row 0 is not empty.
        /// </summary>
        public bool IsEmpty
        {
            get { return Type != DefinitionItemType.Report && Row == 0 && Column == 0; }
        }

        public virtual void SetBounds(int from, int size)
        {
            From = from;
            Size = size;
        }

        /// <summary>
        /// A report contains anything. Otherwise the types must match and the range must lie
        /// inside: column 2..4 contains 3..4 but not 4..5.
        /// </summary>
        public bool Contains(ItemBounds bounds)
        {
            if (Type == DefinitionItemType.Report)
                return true;

            if (Type != bounds.Type)
                return false;

            return bounds.From >= From && bounds.To <= To;
        }

        /// <summary>
        /// A cell contains only the cell at its own row and column. With includeCells, a row or
        /// column also contains cells whose row or column lies in its range. Any other type
        /// mismatch gives false.
        /// </summary>
        public bool Contains(ItemBounds bounds, bool includeCells)
        {
            if (Type == DefinitionItemType.Report)
                return true;

            if (Type == DefinitionItemType.Cell)
                return bounds.Type == DefinitionItemType.Cell && bounds.Row == Row && bounds.Column == Column;

            if (Type == bounds.Type)
            {
                if (bounds.From >= From && bounds.To <= To)
                    return true;
            }
            else
            {
                if (bounds.Type == DefinitionItemType.Cell && includeCells)
                {
                    // Only rows and columns reach this switch, so default means column.
                    switch (Type)
                    {
                        case DefinitionItemType.Row:
                            return bounds.Row >= From && bounds.Row <= To;
                        default:
                            return bounds.Column >= From && bounds.Column <= To;
                    }
                }
            }
            return false;
        }

        public static void Move(IEnumerable<IBoundable> items, int deltaRow, int deltaColumn)
        {
            foreach (var item in items)
                Move(item, deltaRow, deltaColumn);
        }

        /// <summary>
        /// Changes the object returned by item.Bounds. Rows shift only for cell and row items,
        /// columns only for cell and column items, and an absolute axis stays put. Example: a cell
        /// at row 5 moved by 2 lands on row 7 unless AbsRow is set.
        /// </summary>
        public static void Move(IBoundable item, int deltaRow, int deltaColumn)
        {
            ItemBounds bounds = item.Bounds;
            if (!bounds.AbsRow && (bounds.Type == DefinitionItemType.Cell || bounds.Type == DefinitionItemType.Row))
                bounds.Row += deltaRow;
            if (!bounds.AbsColumn && (bounds.Type == DefinitionItemType.Cell || bounds.Type == DefinitionItemType.Column))
                bounds.Column += deltaColumn;
        }

        public override string ToString()
        {
            switch (Type)
            {
                case DefinitionItemType.Report:
                    return "Report";

                case DefinitionItemType.Cell:
                    return string.Format("Cell {0}{1}", ExcelAddress.ColumnString(Column), Row);

                case DefinitionItemType.Column:
                    return "Column " + ExcelAddress.ColumnString(From) + ":" + ExcelAddress.ColumnString(To);

                case DefinitionItemType.Row:
                    return string.Format("Row {0}:{1}", From, To);
            }
            throw new ArgumentException("Unknown DefinitionItemType");
        }

        public IEnumerator<int> GetEnumerator()
        {
            for (int i = From; i <= To; i++)
                yield return i;
        }

        /// <summary>
        /// Afterwards a row or column item has Size 0 and To one below From, so it enumerates
        /// nothing and counts as empty.
        /// </summary>
        public virtual void Dispose()
        {
            _size = 0;
            Row = Column = 0;
        }
    }
}
