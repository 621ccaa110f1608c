/*
 * Extension methods for reading, filtering, combining and grouping System.Data rows, plus the
 * helper types they rely on. Reads go through GetSafeValue, which turns a missing column, an
 * out-of-range index, DBNull or null into a default and otherwise converts or casts the cell. The
 * typed getters only choose the converter, the invariant-culture fallback and the default.
 * Filtering rests on Check, which lets a row pass when its table lacks the column and otherwise
 * compares the cell through object.Equals. Distinct and GroupBy turn names into ordinals with
 * GetColumnIndices for RowComparerByIndex, while RowsByValue and GroupedUnion use
 * RowByNameComparer, and the sequence-returning methods are built on deferred LINQ operators.
 */
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.Globalization;
using System.Linq;

namespace WelraTro.Toolkit.Data
{
    public static class DataRowExtensions
    {
        /// <summary>
        /// Returns null when the cell is DBNull or holds a non-string value such as an int; unlike
        /// the GetSafe methods, a missing column name makes the DataRow indexer throw.
        /// </summary>
        public static string GetString(this DataRow row, string columnName) => row[columnName] as string;

        
        /// <summary>
        /// Get safe a value of the row (the column may be missing from the row's table)
        /// </summary>
        /// <param name="row"></param>
        /// <param name="columnName"></param>
        /// <param name="convert"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static T GetSafeValue<T>(this DataRow row, string columnName, System.Func<object, T> convert = null, T defaultValue = default(T))
        {
            // A missing column yields defaultValue instead of the indexer's exception, so the same
            // call works on rows from tables with different schemas.
            if (row.Table.Columns.Contains(columnName))
            {
                object value = row[columnName];
                // DBNull is how DataRow stores an empty cell; both it and null fall through to
                // defaultValue without reaching convert.
                if (value != System.DBNull.Value && value != null)
                {
                    // Without a converter this is an unboxing cast, so the stored type must be
                    // exactly T: an Int32 cell read as long throws InvalidCastException, which is
                    // why the typed getters below pass a Convert-based function.
                    if (convert != null) return convert(value);
                    else return (T)value;
                }
            }

            return defaultValue;
        }


        /// <summary>
        /// Index counterpart of the name-based overload: an index below 0, or at or beyond the
        /// column count (index 5 on a 5-column table), returns defaultValue.
        /// </summary>
        public static T GetSafeValue<T>(this DataRow row, int columnIndex, System.Func<object, T> convert = null, T defaultValue = default(T))
        {
            DataColumnCollection columns = row.Table.Columns;
            if (columnIndex >= 0 && columnIndex < columns.Count)
            {
                object value = row[columnIndex];
                if (value != System.DBNull.Value && value != null)
                {
                    if (convert != null) return convert(value);
                    else return (T)value;
                }
            }

            return defaultValue;

        }

        /// <summary>
        /// Convert.ToInt32 accepts strings and other numeric types, so a cell holding "42" or 42L
        /// gives 42, while a long above Int32.MaxValue throws OverflowException; missing or empty
        /// cells give 0.
        /// </summary>
        public static int GetSafeInt(this DataRow row, string columnName) => GetSafeValue(row, columnName, System.Convert.ToInt32, 0);

        /// <summary>
        /// When no provider is given the invariant culture is used, so a string cell "1.5" reads as
        /// 1.5 whatever the machine culture; missing or empty cells give 0.
        /// </summary>
        public static float GetSafeFloat(this DataRow row, string columnName, System.IFormatProvider provider = null)
            => GetSafeValue(row, columnName, value => System.Convert.ToSingle(value, provider ?? CultureInfo.InvariantCulture), 0);

        public static decimal GetSafeDecimal(this DataRow row, string columnName, System.IFormatProvider provider = null)
                => GetSafeValue(row, columnName, value => System.Convert.ToDecimal(value, provider ?? CultureInfo.InvariantCulture), 0);

        /// <summary>
        /// The cast inside the lambda makes T decimal?, so a missing column, bad index or DBNull
        /// cell yields null instead of 0, letting callers tell an empty cell from a stored zero.
        /// </summary>
        public static decimal? GetNullableDecimal(this DataRow row, int columnIndex, System.IFormatProvider provider = null)
            => GetSafeValue(row, columnIndex, value => (decimal?)System.Convert.ToDecimal(value, provider ?? CultureInfo.InvariantCulture), null);

        public static double GetSafeDouble(this DataRow row, string columnName, System.IFormatProvider provider = null)
            => GetSafeValue(row, columnName, value => System.Convert.ToDouble(value, provider ?? CultureInfo.InvariantCulture), 0);

        public static double GetSafeDouble(this DataRow row, int columnIndex, System.IFormatProvider provider = null)
            => GetSafeValue(row, columnIndex, value => System.Convert.ToDouble(value, provider ?? CultureInfo.InvariantCulture), 0);

        /// <summary>
        /// No defaultValue is passed, so missing or empty cells give null rather than an empty
        /// string; the provider is handed on to SystemExtensions.ToString.
        /// </summary>
        public static string GetSafeString(this DataRow row, string columnName, System.IFormatProvider provider = null)
            => GetSafeValue(row, columnName, value => SystemExtensions.ToString(value, provider ?? CultureInfo.InvariantCulture));

        public static string GetSafeString(this DataRow row, int columnIndex, System.IFormatProvider provider = null)
            => GetSafeValue(row, columnIndex, value => SystemExtensions.ToString(value, provider ?? CultureInfo.InvariantCulture));


        /// <summary>
        /// Maps DBNull to null so callers can use ordinary null checks; the column must exist,
        /// since the indexer is used directly.
        /// </summary>
        public static object GetRowValue(this DataRow row, string columnName)
        {
            object value = row[columnName];
            return value == System.DBNull.Value ? null : value;
        }

        /// <summary>
        /// Comapre row column value
        /// </summary>
        /// <param name="x"></param>
        /// <param name="columnName"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool Check(this DataRow x, string columnName, object value)
        {
            // A column missing from the row's table counts as a match, so filters naming optional
            // columns let every row through. Otherwise object.Equals decides, and it is
            // type-sensitive: an Int32 cell holding 1 matches value 1, but an Int64 or decimal 1
            // does not, and a DBNull cell matches neither 1 nor null.
            return x.Table.Columns[columnName] == null ? true : x[columnName]?.Equals(value) ?? value == null; 
        }

        public static object AsDynamic(this DataRow row) => new DynamicDataRow(row);

     

        /// <summary>
        /// Get rows with column equal to 1
        /// </summary>
        /// <param name="table"></param>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public static IEnumerable<DataRow> Filter(this DataTable table, string columnName) => Filter(table.Rows.Cast<DataRow>(), columnName);

        /// <summary>
        /// Filter rows so that columnName = 1
        /// </summary>
        /// <param name="rows"></param>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public static IEnumerable<DataRow> Filter(this IEnumerable<DataRow> rows, string columnName)
            => rows.Where(r => r.Check(columnName, 1));

        /// <summary>
        /// Get values of column as enumerable
        /// </summary>
        /// <param name="rows"></param>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public static IEnumerable<object> GetColumn(this IEnumerable<DataRow> rows, string columnName) => rows.Select(r => r[columnName]);
        

        /// <summary>
        /// Instantiate a new DataTable using a collection of rows (their table does not need to be the same)
        /// </summary>
        /// <param name="rows"></param>
        /// <returns></returns>
        public static DataTable ToTable(this IEnumerable<DataRow> rows, string tableName = null)
        {
            // The result schema is built from the rows themselves: the union of column names in
            // first-seen order, each added by name only and so typed as string.
            var result = new DataTable(tableName);
            foreach (var row in rows)
            {
                AutoDefaultList<object> dataValues = new AutoDefaultList<object>();
                // Example: rows from a table (Id, Name) followed by rows from a table (Name, Qty)
                // give columns Id=0, Name=1, Qty=2, and a second-table row puts its Name value at
                // position 1 and its Qty value at 2.
                foreach (DataColumn dc in row.Table.Columns)
                {
                    // Reusing the same-named column instead of adding a duplicate is what aligns
                    // values from tables whose columns are in different orders.
                    var colCopy = result.Columns[dc.ColumnName] ?? result.Columns.Add(dc.ColumnName);
                    dataValues[colCopy.Ordinal] = row[dc];
                }

                result.Rows.Add(dataValues.ToArray());
            }
            return result;
        }

        /// <summary>
        /// Filter rows so that every column named in the list equals 1 (missing columns pass)
        /// 
        /// Warning!!!:   delayed evaluation ( use some "ToArray", "ToList" )
        /// </summary>
        /// <param name="rows"></param>
        /// <param name="filterNames"></param>
        /// <returns></returns>
        public static IEnumerable<DataRow> RowFilter(this IEnumerable<DataRow> rows, IEnumerable<string> filterNames)
        {
            // A null name list returns the input unfiltered; an empty list also keeps every row,
            // because All is true on an empty sequence.
            if (filterNames == null) return rows;
            // filterNames is enumerated once per row, so a lazily computed list is recomputed for
            // each row.
            return rows.Where(row => filterNames.All(n => row.Check(n, 1)));
        }


        /// <summary>
        /// Names not in the table map to -1 instead of throwing; RowComparerByIndex treats -1 as a
        /// column that always compares equal.
        /// </summary>
        internal static int[] GetColumnIndices(this DataTable table, params string[] columnNames)
            => GetColumnIndices(table, columnNames as System.Collections.Generic.IEnumerable<string>);

        private static int[] GetColumnIndices(this DataTable table, IEnumerable<string> columnNames)
            => columnNames.Select(n => table.Columns.Contains(n) ? table.Columns[n].Ordinal : -1).ToArray();

        
        public static object GetFirst(this IEnumerable<DataRow> rows, string columnName)
        {
            DataColumn col = null;
            // For a name starting with "None_" the lookup also accepts a "Group" column:
            // Substring(4) keeps the underscore, so "None_Region" searches for "Group_Region" or
            // "None_Region".
            bool emptyGroup = columnName.StartsWith("None_");
            var colNames = emptyGroup ? new[] { "Group" + columnName.Substring(4), columnName } : new[] { columnName };
            // col is set as a side effect of the predicate, so it names the column found in the
            // returned row's table; if that table has both names, the one earlier in its column
            // order wins. No matching row gives null, and a DBNull cell comes back as DBNull.
            return rows.FirstOrDefault(r => (col = r.Table.Columns.Cast<DataColumn>().FirstOrDefault(c => colNames.Contains(c.ColumnName))) != null)?[col];
        }

        /// <summary>
        /// Names missing from the table become -1 and are ignored, so if none exists every row
        /// compares equal and a non-empty table yields only its first row.
        /// </summary>
        public static IEnumerable<DataRow> Distinct(this DataTable table, params string[] columnNames) => Distinct(table, GetColumnIndices(table, columnNames));
        /// <summary>
        /// Enumerable.Distinct keeps the first row of each set of equal rows, in table order.
        /// </summary>
        public static IEnumerable<DataRow> Distinct(this DataTable table, params int[] colIndexes) => table.Rows.Cast<DataRow>().Distinct(new RowComparerByIndex(colIndexes));

        public static IEnumerable<IGrouping<DataRow, DataRow>> GroupBy(this DataTable table, params string[] columnNames) => GroupBy(table, GetColumnIndices(table, columnNames));
        public static IEnumerable<IGrouping<DataRow, DataRow>> GroupBy(this DataTable table, params int[] colIndexes) => GroupBy(table.Rows.Cast<DataRow>(), colIndexes);
        /// <summary>
        /// The key selector is the row itself, so each group's Key is that group's first row and
        /// the comparer decides membership by the chosen columns only.
        /// </summary>
        public static IEnumerable<IGrouping<DataRow, DataRow>> GroupBy(this IEnumerable<DataRow> rows, params int[] colIndexes) => rows.GroupBy(row => row, new RowComparerByIndex(colIndexes));
        /// <summary>
        /// Keys are matched with default object equality: an Int32 key never matches an Int64 key
        /// of the same value, and DBNull keys on both sides match each other. Every outer row
        /// yields a group, empty when no inner row matches.
        /// </summary>
        public static IEnumerable<IGrouping<DataRow, DataRow>> GroupJoin(this DataTable outerTable, DataTable innerTable, int outerKeyIndex, int innerKeyIndex)
            => outerTable.Rows.Cast<DataRow>().GroupJoin(innerTable.Rows.Cast<DataRow>(), outer => outer[outerKeyIndex], inner => inner[innerKeyIndex], (row, items) => new Grouping<DataRow, DataRow>(row, items));


        public static IEnumerable<DataRow> RowsByValue(this IEnumerable<DataRow> rows, object keyValue, string columnName)
        {
            // Only the named column is compared, through the comparer's object overload of Equals,
            // so keyValue must have the stored type: an Int32 cell never equals a long key.
            var comp = new RowByNameComparer(new[] { columnName });
            return rows.Where(r => comp.Equals(r, keyValue));
        }

        
        /// <summary>
        /// Only group keys take part: the result holds the key rows of both sequences, keys equal
        /// on columnNames kept once and groups1 first. Each key row needs every named column, or
        /// the indexer throws during enumeration.
        /// </summary>
        public static IEnumerable<DataRow> GroupedUnion(this IEnumerable<IGrouping<DataRow, DataRow>> groups1, IEnumerable<IGrouping<DataRow, DataRow>> groups2, params string[] columnNames)
            => groups1.Select(gr => gr.Key).Union(groups2.Select(gr => gr.Key), new RowByNameComparer(columnNames));


    }


    /// <summary>
    /// Implementazione di IGrouping<TKey, TElement>
    /// </summary>
    /// <typeparam name="TKey"></typeparam>
    /// <typeparam name="TElement"></typeparam>
    public class Grouping<TKey, TElement> : IGrouping<TKey, TElement>
    {
        /// <summary>
        /// Holds either a list snapshot or the caller's sequence as given, depending on the
        /// constructor.
        /// </summary>
        private readonly IEnumerable<TElement> _elements;



        /// <summary>
        /// Copies the elements with ToList, so later changes to the source grouping or its query do
        /// not reach this one.
        /// </summary>
        public Grouping(IGrouping<TKey, TElement> grouping)
        {
            if (grouping == null)
                throw new System.ArgumentNullException("grouping");
            this.Key = grouping.Key;
            _elements = grouping.ToList();

        }


        /// <summary>
        /// Stores elements as given, so a deferred sequence is re-run on each enumeration.
        /// </summary>
        public Grouping(TKey key, IEnumerable<TElement> elements)
        {
            this.Key = key;
            _elements = elements;
        }

        public TKey Key { get; private set; }

        public System.Collections.Generic.IEnumerator<TElement> GetEnumerator()
        {
            return _elements.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// Compare rows by column value
    /// </summary>
    internal class RowByNameComparer : IEqualityComparer<DataRow>
    {
        private readonly string[] _colNames;


        public RowByNameComparer(params string[] colNames)
        {
            _colNames = colNames;
        }

        /// <summary>
        /// Empty cells are DBNull, and DBNull.Value equals itself, so two empty cells compare equal
        /// while an empty cell never equals a stored value.
        /// </summary>
        public bool Equals(DataRow x, DataRow y)
        {
            return _colNames.All(colname =>
            {
                var xItem = x[colname];
                var yItem = y[colname];
                return (xItem == null) ? yItem == null : xItem.Equals(yItem);
            });

        }

        /// <summary>
        /// Not part of IEqualityComparer: every named column must equal the same single value,
        /// which is how RowsByValue tests its one column.
        /// </summary>
        public bool Equals(DataRow x, object value)
        {
            
            return _colNames.All(colname =>
            {
                object xItem = x[colname];
                return (xItem == null) ? value == null : xItem.Equals(value);
            });


        }

        /// <summary>
        /// Feeds Hash.GetCode the same cells that Equals compares, in column-name order.
        /// </summary>
        public int GetHashCode(DataRow obj) => Hash.GetCode(_colNames.Select(colName => obj[colName]), false);


    }

    /// <summary>
    /// Compare rows by column value
    /// </summary>
    internal class RowComparerByIndex : IEqualityComparer<DataRow>
    {
        /// <summary>
        /// Column ordinals, where -1 comes from GetColumnIndices for a name missing from the table.
        /// </summary>
        private readonly int[] _colIndexes;


        public RowComparerByIndex(params int[] colIndexes)
        {
            _colIndexes = colIndexes;
        }

        public bool Equals(DataRow x, DataRow y)
        {
            return _colIndexes.All(colIndex =>
            {
                // A negative index skips that column, so it never makes two rows differ.
                if (colIndex < 0) return true;
                var xItem = x[colIndex];
                var yItem = y[colIndex];
                return (xItem == null) ? yItem == null : xItem.Equals(yItem);
            });

        }

        public bool Equals(DataRow x, object value)
        {

            return _colIndexes.All(colIndex =>
            {
                // Same skipping rule as the row-to-row overload; with every index negative, any
                // row matches any value.
                if (colIndex < 0) return true;
                object xItem = x[colIndex];
                return (xItem == null) ? value == null : xItem.Equals(value);
            });


        }

        /// <summary>
        /// Skipped columns contribute null to the hash, the same for every row, in step with Equals
        /// treating them as equal.
        /// </summary>
        public int GetHashCode(DataRow obj) => Hash.GetCode(_colIndexes.Select(colIndex => colIndex >= 0 ? obj[colIndex] : null), false);


    }
}
