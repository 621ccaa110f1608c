/*
 * Indexes a DataTable's rows by a hash of their key-column values, so FindRows and HasRow can look
 * rows up by key. An optional row filter first copies the matching rows into a new table sorted by
 * the key columns. Rows are grouped only by hash code, and a lookup returns every row in the
 * matching bucket without comparing the values themselves. Key values passed to lookups must
 * follow the order of the key columns.
 */
using System;
using System.Data;
using System.Linq;
using static WelraTro.Toolkit.Hash;
using System.Collections.Generic;

namespace WelraTro.Toolkit.Data
{
    /// <summary>
    /// Positions of rows that share one hash; created holding its first index.
    /// </summary>
    internal class RowIndexes : List<int>
    {
        internal RowIndexes(int rowIndex)
        {
            Add(rowIndex);
        }
    }

    public class RowFinder
    {
        /// <summary>
        /// Used when there are no key columns, which puts every row into one bucket.
        /// </summary>
        const int DEFAULT_HASH = 0;

        readonly DataTable _table;
        /// <summary>
        /// Maps a hash code to row positions in _table, which is the filtered copy when a filter
        /// was given.
        /// </summary>
        readonly Dictionary<int, RowIndexes> _rowMapping = new Dictionary<int, RowIndexes>();

        public RowFinder(DataTable table, IEnumerable<string> keyColumns, string rowFilter = null)
        {
            // With a filter, the DataView's ToTable yields a new table, so returned rows belong to
            // that copy and not to the table passed in.
            _table = string.IsNullOrEmpty(rowFilter)
                   ? table
                   : new DataView(table, rowFilter, string.Join(",", keyColumns ?? Enumerable.Empty<string>()), DataViewRowState.CurrentRows).ToTable();

            // Blank names are skipped, and each remaining name is resolved to its ordinal in
            // _table.
            var keyColumnsIndexes = (keyColumns == null) ? new int[] { } :
                                    (from col in keyColumns
                                     where !string.IsNullOrWhiteSpace(col)
                                     select _table.Columns[col].Ordinal).ToArray();

            // Row positions follow _table.Rows order, which FindRows uses to index back into the
            // table.
            int rowIndex = 0;
            foreach (DataRow row in _table.Rows)
                Add(GetRowHash(row, keyColumnsIndexes), rowIndex++);
        }

        public IEnumerable<DataRow> FindRows(params object[] keyValues)
        {
            // With no key values it skips hashing and returns _table.GetRows().
            if (keyValues.Length == 0) return _table.GetRows();

            // Hashed with the same GetCode call and case flag as the rows, so key values must be
            // given in key-column order.
            int hashCode = GetKeyHash(keyValues);
            return _rowMapping.ContainsKey(hashCode) ?
                   _rowMapping[hashCode].Select(rowIndex => _table.Rows[rowIndex]) :
                   new DataRow[] { };
        }

        private int GetKeyHash(object[] keyValues)
        {
            // A null or empty array maps to DEFAULT_HASH, so HasRow() reports whether that bucket
            // exists; with no key columns, that bucket holds every row.
            if (keyValues == null || keyValues.Length == 0) return DEFAULT_HASH;
            return GetCode(from key in keyValues select key ?? DBNull.Value, !_table.CaseSensitive);
        }

        public bool HasRow(params object[] keyValues)
        {
            return _rowMapping.ContainsKey(GetKeyHash(keyValues));
        }

        private int GetRowHash(DataRow row, int[] keyColumns)
        {
            if (keyColumns.Length == 0) return DEFAULT_HASH;
            // Both here and in GetKeyHash, null is replaced by DBNull.Value before hashing. Case
            // sensitivity follows the table's CaseSensitive setting.
            return GetCode(from colIndex in keyColumns select row[colIndex] ?? DBNull.Value, !_table.CaseSensitive);
        }

        /// <summary>
        /// Appends to an existing bucket or starts a new one, so rows with equal hashes accumulate
        /// in table order.
        /// </summary>
        private void Add(int hash, int rowIndex)
        {
            if (_rowMapping.ContainsKey(hash))
                _rowMapping[hash].Add(rowIndex);
            else
                _rowMapping.Add(hash, new RowIndexes(rowIndex));
        }
    }
}
