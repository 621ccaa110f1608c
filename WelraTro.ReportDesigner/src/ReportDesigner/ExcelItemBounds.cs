/*
 * Ties a report definition item (row, column, cell or table) to a live Excel Range, so its
 * position and size are read from the worksheet rather than from stored numbers. The numeric
 * constructors and SetBounds build the range through ExcelHelper.Default. Row, Column and Size
 * then query that range according to the item type, and setting Row or Column directly throws.
 */
using WelraTro.Reporting.Report.Definition;
using WelraTro.ReportPlayer;
using Microsoft.Office.Interop.Excel;

namespace WelraTro.ReportDesigner
{
    class ExcelItemBounds : ItemBounds
    {
        private Range m_range;

        internal ExcelItemBounds(DefinitionItemType type, Range range) : base(type)
        {
            m_range = range;
        }

        internal ExcelItemBounds(ItemBounds src) : this(src.Type, src)
        {
        }

        /// <summary>
        /// Builds its own range from the source's coordinates and absolute-reference flags rather
        /// than taking a Range object from the source.
        /// </summary>
        internal ExcelItemBounds(DefinitionItemType type, ItemBounds src)
            : this(type, src.Row, src.Column, src.Size, src.AbsRow, src.AbsColumn)
        {
        }

        internal ExcelItemBounds(DefinitionItemType type, int row, int column, int size, bool absRow = false, bool absColumn = false)
            : base(type)
        {
            AbsRow = absRow;
            AbsColumn = absColumn;
            // A Table type matches no case and leaves m_range null; IsValid and the getters below
            // never touch the range for that type.
            switch (type)
            {
                case DefinitionItemType.Row:
                    // Row items use only row and size, so row 5 with size 3 asks for three rows
                    // starting at 5 and the column is ignored; Cell items ignore size.
                    m_range = ExcelHelper.Default.GetRows(row, size);
                    break;
                case DefinitionItemType.Column:
                    m_range = ExcelHelper.Default.GetColumns(column, size);
                    break;
                case DefinitionItemType.Cell:
                    m_range = ExcelHelper.Default.GetCell(row, column);
                    break;
            }
        }

        public Range Range => m_range;

        public bool IsValid
        {
            get
            {
                if (Type == DefinitionItemType.Table) return true;
                return ExcelHelper.IsValid(m_range);
            }
        }

        public override int Column
        {
            get
            {
                switch (Type)
                {
                    case DefinitionItemType.Column:
                    case DefinitionItemType.Cell:
                        return m_range.Column;
                    default:
                        return 0;
                }
            }
            // Position can change only through SetBounds, which rebuilds the range.
            set { throw new System.InvalidOperationException(); }
        }

        public override int Row
        {
            get
            {
                switch (Type)
                {
                    case DefinitionItemType.Row:
                    case DefinitionItemType.Cell:
                        return m_range.Row;
                    default:
                        return 0;
                }
            }
            set { throw new System.InvalidOperationException(); }
        }

        public override int Size
        {
            get
            {
                switch (Type)
                {
                    case DefinitionItemType.Row:
                        return m_range.Rows.Count;
                    case DefinitionItemType.Column:
                        return m_range.Columns.Count;
                    case DefinitionItemType.Cell:
                        return 1;
                    default:
                        return 0;
                }
            }
        }

        /// <summary>
        /// Only Row and Column items can be moved or resized; for Cell and Table the call does
        /// nothing.
        /// </summary>
        public override void SetBounds(int from, int size)
        {
            switch (Type)
            {
                case DefinitionItemType.Column:
                    m_range = ExcelHelper.Default.GetColumns(from, size);
                    break;
                case DefinitionItemType.Row:
                    m_range = ExcelHelper.Default.GetRows(from, size);
                    break;
            }
        }

        /// <summary>
        /// Only drops the reference; nothing is done on the Excel side here.
        /// </summary>
        public override void Dispose()
        {
            m_range = null;
        }
    }
}
