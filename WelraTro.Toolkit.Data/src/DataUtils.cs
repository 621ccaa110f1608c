using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using WelraTro.Toolkit;

namespace WelraTro.Toolkit.Data {

    /// <summary>
    /// static class providing helper methods for working with System.Data.DataTable
    /// </summary>
    public static class DataUtils {

        /// <summary>
        /// String prefix used when creating relations through AddRelations method without specifying name 
        /// </summary>
        public const string RelationPrefix = "ParentChild";

        #region Read

        /// <summary>
        /// Reads lines of string arrays from IDataReader object of specified source
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="getReader"></param>
        /// <returns></returns>
        public static List<string[]> ReadDataList(string sql, Func<string, IDataReader> getReader) {
            List<string[]> list = new List<string[]>();
            if (!String.IsNullOrEmpty(sql)) {
                using (IDataReader reader = (IDataReader)getReader(sql)) {
                    int length = reader.FieldCount;
                    while (reader.Read()) {
                        string[] values = new string[length];
                        for (int i = 0; i < length; i++) {
                            values[i] = reader.IsDBNull(i) ? string.Empty : reader.GetValue(i).ToString();
                        }
                        list.Add(values);
                    }
                }
            }
            return list;
        }


        /// <summary>
        /// Fills single column table from object[] array
        /// </summary>
        /// <param name="colName"></param>
        /// <param name="list"></param>
        /// <returns></returns>
        public static DataTable ReadArray(string colName, IEnumerable list) {
            DataTable table = new DataTable();
            table.Columns.Add(colName);
            foreach (object item in list) {
                table.Rows.Add(new object[] { item });
            }
            return table;
        }


        /// <summary>
        /// Fills multiple column table and creates columns dynamically (named 'Col&lt;index&gt;' like 'Col0', 'Col1'...) from object[,] array matrix
        /// </summary>
        /// <param name="matrix"></param>
        /// <returns></returns>
        public static DataTable ReadMatrix(object[,] matrix) {
            DataTable table = new DataTable();
            for (int c = matrix.GetLowerBound(1); c <= matrix.GetUpperBound(1); c++) {
                table.Columns.Add("Col" + c.ToString(), typeof(object));
            }
            for (int r = matrix.GetLowerBound(0); r <= matrix.GetUpperBound(0); r++) {
                List<object> row = new List<object>();
                for (int c = matrix.GetLowerBound(1); c <= matrix.GetUpperBound(1); c++) {
                    row.Add(matrix[r, c]);
                }
                table.Rows.Add(row.ToArray());
            }
            return table;
        }


        /// <summary>
        /// Fills table from comma separated values string using , as separator
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="commaSeparatedValues"></param>
        /// <returns></returns>
        public static DataTable ReadCommaSeparatedValues(string tableName, string commaSeparatedValues) {
            return ReadCommaSeparatedValues(tableName, commaSeparatedValues, ',');
        }


        /// <summary>
        /// Fills table from comma separated values string using specified separator
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="commaSeparatedValues"></param>
        /// <param name="separator"></param>
        /// <returns></returns>
        public static DataTable ReadCommaSeparatedValues(string tableName, string commaSeparatedValues, char separator) {
            using (StringReader reader = new StringReader(commaSeparatedValues)) {
                return ReadCommaSeparatedValues(tableName, reader, separator);
            }
        }


        /// <summary>
        /// Fills table from comma separated values stream using , as separator
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="stream"></param>
        /// <returns></returns>
        public static DataTable ReadCommaSeparatedValues(string tableName, Stream stream) {
            return ReadCommaSeparatedValues(tableName, stream, ',');
        }


        /// <summary>
        /// Fills table from comma separated values stream using specified separator
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="stream"></param>
        /// <param name="separator"></param>
        /// <returns></returns>
        public static DataTable ReadCommaSeparatedValues(string tableName, Stream stream, char separator) {
            using (StreamReader reader = new StreamReader(stream)) {
                return ReadCommaSeparatedValues(tableName, reader, separator);
            }
        }


        /// <summary>
        /// Fills table from comma separated values stream using specified separator and encodings
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="stream"></param>
        /// <param name="separator"></param>
        /// <param name="encoding"></param>
        /// <returns></returns>
        public static DataTable ReadCommaSeparatedValues(string tableName, Stream stream, char separator, Encoding encoding) {
            using (StreamReader reader = new StreamReader(stream, encoding)) {
                return ReadCommaSeparatedValues(tableName, reader, separator);
            }
        }


        /// <summary>
        /// Fills table from comma separated values stream using , as separator
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="reader"></param>
        /// <returns></returns>
        public static DataTable ReadCommaSeparatedValues(string tableName, TextReader reader) {
            return ReadCommaSeparatedValues(tableName, reader, ',');
        }


        /// <summary>
        /// Fills table from comma separated values stream using specified separator
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="reader"></param>
        /// <param name="separator"></param>
        /// <returns></returns>
        public static DataTable ReadCommaSeparatedValues(string tableName, TextReader reader, char separator) {
            DataTable table = new DataTable(tableName);
            string line;
            while ((line = reader.ReadLine()) != null) {
                // Lines are trimmed and blank lines skipped, so the first non-blank line always
                // becomes the header and never a data row.
                string csv = line.Trim();
                if (csv.Length > 0) {
                    string[] dataArray = csv.Split(separator);
                    if (table.Columns.Count == 0) {
                        AddColumns(table, dataArray);
                    } else {
                        List<object> rowData = new List<object>(dataArray.Length);
                        for (int index = 0; index < dataArray.Length; index++) {
                            // The column is chosen by how many values are already collected, so a
                            // row longer than the header line throws IndexOutOfRangeException; a
                            // shorter row leaves its remaining columns empty.
                            Type dataType = table.Columns[rowData.Count].DataType;
                            // Each value is converted to the type declared in the header, for
                            // example "Amount:System.Int32" turns the text "12" into the number
                            // 12.
                            rowData.Add(TypeUtils.FromString(dataArray[index], dataType));
                        }
                        table.Rows.Add(rowData.ToArray());
                    }
                }
            }
            return table;
        }

        #endregion

        #region Dataset

        /// <summary>
        /// Relates two tables contained in specified dataset using dataset relations named 'ParentChildX', where 'X' is parent table index
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="parentIndex"></param>
        /// <param name="childIndex"></param>
        /// <param name="keyColumnNames">Names of columns representing relation keys</param>
        public static void AddRelations(DataSet ds, int parentIndex, int childIndex, IEnumerable keyColumnNames) {
            // Negative indexes quietly add no relation.
            if (parentIndex < 0 || childIndex < 0) return;
            AddRelations(RelationPrefix + parentIndex.ToString(), ds.Tables[parentIndex], ds.Tables[childIndex], keyColumnNames);
        }


        /// <summary>
        /// Relates two tables using dataset relation
        /// </summary>
        /// <param name="relationName"></param>
        /// <param name="parent"></param>
        /// <param name="child"></param>
        /// <param name="keyColumnNames">Names of columns representing relation keys</param>
        public static void AddRelations(string relationName, DataTable parent, DataTable child, IEnumerable keyColumnNames) {
            if (keyColumnNames == null) return;
            List<DataColumn> parentKeyColumns = new List<DataColumn>(5);
            List<DataColumn> childKeyColumns = new List<DataColumn>(5);
            foreach (string columnName in keyColumnNames) {
                // A key entry "ParentCol=ChildCol" relates differently named columns; a plain name
                // is used on both sides.
                string[] pair = columnName.Split('=');
                parentKeyColumns.Add(GetColumn(parent, pair[0]));
                childKeyColumns.Add(GetColumn(child, pair.Length > 1 ? pair[1] : pair[0]));
            }
            if (parentKeyColumns.Count > 0) {
                // The parent table must belong to a DataSet, and both tables to the same one, or
                // adding the relation fails.
                parent.DataSet.Relations.Add(relationName, parentKeyColumns.ToArray(), childKeyColumns.ToArray());
            }
        }


        /// <summary>
        /// Adds columns to table based on specified array of columnNames optionaly with data type. Schema pattern is '&lt;name&gt;[:&lt;typename&gt;[:&lt;maxlength&gt;]]'
        /// If omitted type is object. MaximumLength can be specified for columns of string type.
        /// </summary>
        /// <param name="table"></param>
        /// <param name="arr">Column names with optional data type and maximum length</param>
        public static void AddColumns(DataTable table, string[] arr) {
            foreach (string columnName in arr) {
                string[] csv = columnName.Split(':');
                if (csv.Length == 1) {
                    table.Columns.Add(columnName, typeof(object));
                } else {
                    // Type.GetType returns null for a name it cannot resolve, so the type part
                    // must be a name it can load, such as "System.String".
                    Type datatype = Type.GetType(csv[1]);
                    DataColumn column = table.Columns.Add(csv[0], datatype);
                    if (csv.Length > 2) {
                        // MaxLength is only accepted for string columns; "Name:System.String:40"
                        // limits values to 40 characters.
                        column.MaxLength = Convert.ToInt32(csv[2]);
                    }
                }
            }
        }


        /// <summary>
        /// Adds expression column based on specified expression (syntax used for DataColumn.Expression property)
        /// </summary>
        /// <param name="table"></param>
        /// <param name="name"></param>
        /// <param name="expression"></param>
        public static void AddColumnExpression(DataTable table, string name, string expression) {
            // A null expression is split as an empty string so the check below still works;
            // "A*2:System.Int32" makes an Int32 column computed from "A*2".
            string[] csv = (expression ?? string.Empty).Split(':');
            if (csv.Length == 1) {
                table.Columns.Add(name, typeof(object), expression);
            } else {
                Type datatype = Type.GetType(csv[1]);
                DataColumn column = table.Columns.Add(name, datatype, csv[0]);
                if (csv.Length > 2) {
                    column.MaxLength = Convert.ToInt32(csv[2]);
                }
            }
        }


        /// <summary>
        /// Filters table rows based on specified filter expression (using DataView.RowFilter)
        /// </summary>
        /// <param name="table"></param>
        /// <param name="condition"></param>
        /// <returns></returns>
        public static DataTable RowFilter(DataTable table, string condition) {
            if (table == null || string.IsNullOrEmpty(condition)) {
                return table;
            }
            DataView filter;
            try {
                filter = new DataView(table, condition, "", DataViewRowState.CurrentRows);
            } catch {
                // A filter that fails to parse or evaluate gives an empty copy with the same
                // columns instead of throwing, so callers cannot tell a bad condition from no
                // matches.
                filter = new DataView(table, "1=0", "", DataViewRowState.CurrentRows);
            }
            return filter.ToTable();
        }

        #endregion

        #region Identify columns

        /// <summary>
        /// Returns all valid column names of the specified DataTable
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        public static string[] GetColumnNames(DataTable table) {
            return GetColumnNames(table, 0, table.Columns.Count);
        }

        /// <summary>
        /// Returns all valid column names of the specified DataColumns
        /// </summary>
        /// <param name="columns"></param>
        /// <returns></returns>
        public static string[] GetColumnNames(DataColumn[] columns) {
            return GetColumnNames(columns, 0, columns.Length);
        }


        /// <summary>
        /// Returns column names of the specified DataTable within the specified range
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        public static string[] GetColumnNames(DataTable table, int offset, int length) {
            return GetColumnNames(table.Columns.OfType<DataColumn>().ToArray(), offset, length);
        }


        /// <summary>
        /// Returns column names of the specified DataColumns within the specified range
        /// </summary>
        /// <param name="columns"></param>
        /// <returns></returns>
        public static string[] GetColumnNames(DataColumn[] columns, int offset, int length) {
            // With offset 2 and length 3 the table needs at least 5 columns; negative values are
            // not checked here and fail when indexing.
            if( offset+length > columns.Length) {
                throw new ArgumentOutOfRangeException("offset+length");
            }
            string[] names = new string[length];
            for (int i = 0; i < length; i++) {
                names[i] = columns[offset+i].ColumnName;
            }
            return names;
        }

        /// <summary>
        /// Returns names of columns matching specified name pattern evaluated by *
        /// </summary>
        /// <param name="table"></param>
        /// <param name="pattern"></param>
        /// <returns></returns>
        public static string[] GetColumnNames(DataTable table, string pattern) {
            DataColumn[] columns = DataUtils.GetColumns(table, pattern);
            List<string> names = new List<string>(columns.Length);
            foreach (DataColumn column in columns) {
                names.Add(column == null ? null : column.ColumnName);
            }
            return names.ToArray();
        }


        /// <summary>
        /// Returns array of existing column names.
        /// </summary>
        /// <param name="table"></param>
        /// <param name="colNames"></param>
        /// <returns></returns>
        public static string[] GetColumnNames(DataTable table, IEnumerable<string> colNames) {
            List<string> names = new List<string>();
            foreach (string name in colNames) {
                if (table.Columns.Contains(name)) {
                    names.Add(name);
                }
            }
            return names.ToArray();
        }


        private static object CheckDbNull(object val) {
            if (val != DBNull.Value) {
                return val;
            }
            return null;
        }


        /// <summary>
        /// Returns array of values of the specified row's columns. If columns' array is empty returns all the values of row.
        /// </summary>
        /// <param name="row"></param>
        /// <param name="columns"></param>
        /// <returns></returns>
        public static IEnumerable<object> Permutate(DataRow row, string[] columns) {
            if (columns == null || columns.Length == 0) {
                // DBNull values are returned as null so callers can test with plain null checks.
                return row.ItemArray.Select(val => CheckDbNull(val));
            }
            return columns.Select(delegate (string colName) {
                // Unknown, empty or null column names give null at their position, keeping the
                // output aligned with the requested names.
                if (String.IsNullOrEmpty(colName) || row == null || !row.Table.Columns.Contains(colName)) {
                    return null;
                }
                return CheckDbNull(row[colName]);
            });
        }

        #endregion

        #region Expressions

        /// <summary>
        /// Evaluates expression. Syntax is same as expression in System.Data.DataColumn
        /// </summary>
        /// <param name="expression"></param>
        /// <returns></returns>
        public static object Evaluate(string expression) {
            return DataUtils.Evaluate(expression, new string[] { }, new object[] { });
        }


        /// <summary>
        /// Evaluates expression with parameters as specified by names and values. Syntax is same as expression in System.Data.DataColumn
        /// </summary>
        /// <param name="expression"></param>
        /// <param name="parameterNames"></param>
        /// <param name="parameterValues"></param>
        /// <returns></returns>
        public static object Evaluate(string expression, string[] parameterNames, object[] parameterValues) {
            DataTable table = new DataTable();
            // Each parameter becomes an object column so that the expression can refer to it by
            // name.
            foreach (string name in parameterNames) {
                table.Columns.Add(name, typeof(object));
            }
            table.Columns.Add("Eval", typeof(object), expression);
            // Values are matched to parameters by position; the computed column is last, so its
            // value is the result.
            table.Rows.Add(parameterValues);
            return table.Rows[0][table.Columns.Count - 1];
        }

        #endregion

        #region Units

        private static DataTable GetUnits(DateTime startDate, DateTime endDate, IncrementUnit nextUnit, int cntExtraValues) {
            DataTable table = new DataTable("Dates");
            DataColumn column = table.Columns.Add("Date", typeof(DateTime));
            DateTime start = startDate;
            // Rows are added up to and including endDate, then cntExtraValues more; the decrement
            // only runs once the date has passed endDate, so 2 extra values after a 3-day range
            // give 5 rows.
            while (start <= endDate || --cntExtraValues >= 0) {
                table.Rows.Add(new object[] { start });
                start = nextUnit.Invoke(start);
            }
            return table;
        }


        private static readonly IncrementUnit IncrementMinute = delegate (DateTime date) {
            return date.AddMinutes(1);
        };
        private static readonly IncrementUnit IncrementHour = delegate (DateTime date) {
            return date.AddHours(1);
        };
        private static readonly IncrementUnit IncrementDay = delegate (DateTime date) {
            return date.AddDays(1);
        };
        private static readonly IncrementUnit IncrementWeek = delegate (DateTime date) {
            return date.AddDays(7);
        };
        private static readonly IncrementUnit IncrementMonth = delegate (DateTime date) {
            return date.AddMonths(1);
        };
        private static readonly IncrementUnit IncrementQuarter = delegate (DateTime date) {
            return date.AddMonths(3);
        };
        private static readonly IncrementUnit IncrementYear = delegate (DateTime date) {
            return date.AddYears(1);
        };


        private delegate DateTime IncrementUnit(DateTime date);

        #endregion

        #region Columns

        /// <summary>
        /// Returns DataColumn matching specified name pattern evaluated by *
        /// </summary>
        /// <param name="table"></param>
        /// <param name="pattern"></param>
        /// <returns></returns>
        public static DataColumn[] GetColumns(DataTable table, string pattern) {
            var columns = new List<DataColumn>(10);
            if (String.IsNullOrEmpty(pattern)) {
                // An empty pattern gives one null entry rather than an empty array, so callers see
                // a null name or column in the result.
                columns.Add((DataColumn)null);
            } else {
                // Only a single '*' is understood: "Col*" matches names starting with "Col", "*Id"
                // names ending with "Id"; patterns with two or more '*' match nothing.
                string[] arr = pattern.Split('*');
                foreach (DataColumn column in table.Columns) {
                    bool match = false;
                    switch (arr.Length) {
                        case 1:
                            match = column.ColumnName.Equals(arr[0]);
                            break;
                        case 2:
                            // Prefix and suffix may overlap, so "A*A" also matches a column named
                            // "A".
                            match = column.ColumnName.StartsWith(arr[0]) && column.ColumnName.EndsWith(arr[1]);
                            break;
                        default:
                            continue;
                    }
                    if (match) {
                        columns.Add(column);
                    }
                }
            }
            return columns.ToArray();
        }


        private static int CompareColumn(DataColumn dc1, DataColumn dc2) {
            return dc1.ColumnName.CompareTo(dc2.ColumnName);
        }


        /// <summary>
        /// Sorts all columns by name and returns collection
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        public static IList<DataColumn> SortColumns(DataTable table) {
            List<DataColumn> cols = new List<DataColumn>();
            if (table != null) {
                foreach (DataColumn col in table.Columns) {
                    cols.Add(col);
                }
                cols.Sort(new Comparison<DataColumn>(CompareColumn));
            }
            return cols;
        }


        /// <summary>
        /// Removes column matching specified name pattern evaluated by *
        /// </summary>
        /// <param name="table"></param>
        /// <param name="pattern"></param>
        public static void RemoveColumns(DataTable table, string pattern) {
            foreach (DataColumn column in GetColumns(table, pattern)) {
                // Columns are collected before removal, so the collection is not changed while it
                // is being enumerated.
                table.Columns.Remove(column);
            }
        }


        /// <summary>
        /// Gets the column with the specified name.
        /// </summary>
        /// <param name="table"></param>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public static DataColumn GetColumn(DataTable table, string columnName) {
            DataColumn column = table.Columns[columnName];
            if (column == null)
                throw new DataColumnNotFoundException(columnName);
            return column;
        }


        internal static object[] Distinct(DataTable table, string columnName) {
            return Distinct(GetColumn(table, columnName));
        }

        internal static object[] Distinct(DataColumn dataColumn) {
            return dataColumn.Table.GetRows().Select(row => row[dataColumn]).Distinct().ToArray();
        }

        #endregion

        #region Rows

        /// <summary>
        /// Returns if row has any value different from DBNull.
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        public static bool HasValues(DataRow row) {
            return row.ItemArray.Any(item => item != DBNull.Value);
        }

        #endregion

        #region Create tables

        /// <summary>
        /// Creates table with specified name and adds columns based on array.
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="columnNames"></param>
        /// <param name="dataType"></param>
        /// <returns></returns>
        public static DataTable CreateTable(string tableName, string[] columnNames, Type dataType) {
            DataTable table = new DataTable(tableName);
            foreach (string columnName in columnNames) {
                table.Columns.Add(columnName, dataType);
            }
            return table;
        }


        /// <summary>
        /// Converts array containing values to DataTable. 
        /// </summary>
        /// <param name="columnNames"></param>
        /// <param name="rows"></param>
        /// <returns></returns>
        public static DataTable ArrayToTable(string[] columnNames, object[] rows) {
            return ArrayToTable(null, columnNames, rows);
        }


        /// <summary>
        /// Converts array containing (arrays containing) values to DataTable.
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="columnNames"></param>
        /// <param name="rows"></param>
        /// <returns></returns>
        public static DataTable ArrayToTable(string tableName, string[] columnNames, object[] rows) {
            DataTable table = CreateTable(tableName, columnNames, typeof(object));
            foreach (object row in rows) {
                table.Rows.Add((object[])row);
            }
            return table;
        }


        /// <summary>
        /// Converts two dimensional array containing values to DataTable. 
        /// </summary>
        /// <param name="arr"></param>
        /// <returns></returns>
        public static DataTable ArrayToTable(object[,] arr) {
            int rowsCount = arr.GetLength(0);
            int colsCount = arr.GetLength(1);
            // Column names are null, so DataTable assigns default names such as "Column1".
            DataTable table = CreateTable(null, new string[colsCount], typeof(string));
            object[] dataRow = new object[colsCount];
            for (int row = 0; row < rowsCount; row++) {
                for (int col = 0; col < colsCount; col++) {
                    dataRow[col] = arr[row, col];
                }
                // The same buffer is reused for each row; Rows.Add copies the values, so earlier
                // rows are not overwritten.
                table.Rows.Add(dataRow);
            }
            return table;
        }


        /// <summary>
        /// Converts DataTable content to two dimensional array
        /// </summary>
        /// <param name="table"></param>
        /// <param name="includeColumnNames"></param>
        /// <returns></returns>
        public static object[,] TableToArray(DataTable table, bool includeColumnNames) {
            object[,] result;
            int index = 0;
            if (includeColumnNames) {
                result = new object[table.Rows.Count + 1, table.Columns.Count];
                int colIndex = 0;
                foreach (DataColumn column in table.Columns) {
                    result[0, colIndex++] = column.ColumnName;
                }
                index++;
            } else {
                result = new object[table.Rows.Count, table.Columns.Count];
                if (table.Rows.Count == 0) {
                    // Without a header row an empty table returns the empty array immediately.
                    return result;
                }
            }
            foreach (DataRow row in table.Rows) {
                object[] data = row.ItemArray;
                for (int col = 0; col < table.Columns.Count; col++) {
                    result[index, col] = data[col];
                }
                index++;
            }
            return result;
        }


        /// <summary>
        /// Converts DataRowCollection to DataRow[]
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        public static DataRow[] ToRowArray(DataTable table) {
            return ToRowArray(table.Rows);
        }


        /// <summary>
        /// Converts DataRowCollection to DataRow[]
        /// </summary>
        /// <param name="rows"></param>
        /// <returns></returns>
        public static DataRow[] ToRowArray(DataRowCollection rows) {
            DataRow[] result = new DataRow[rows.Count];
            rows.CopyTo(result, 0);
            return result;
        }


        /// <summary>
        /// Converts DataRowView[] to DataRow[]
        /// </summary>
        /// <param name="rows"></param>
        /// <returns></returns>
        public static DataRow[] ToRowArray(DataRowView[] rows) {
            return rows.Select(row => row.Row).ToArray();
        }

        #endregion

        #region String converters

        /// <summary>
        /// Converts DataTable to a string of values split by separator. 
        /// Values' ToString method is used for conversion. If value is array type calls ToString of every element.
        /// If maxItemLength is greater than zero every value is trimmed to the length and format of values is set.
        /// </summary>
        /// <param name="table"></param>
        /// <param name="separator"></param>
        /// <param name="maxItemLength"></param>
        /// <param name="includeColumnNames"></param>
        /// <returns></returns>
        public static string ToString(DataTable table, char separator, int maxItemLength, bool includeColumnNames) {
            return ArrayUtils.ToString(TableToArray(table, includeColumnNames), separator, maxItemLength);
        }

        #endregion

        #region Manipulate data

        /// <summary>
        /// Filters data based on condition
        /// </summary>
        /// <param name="table"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        public static DataTable Filter(DataTable table, string filter) {
            return Sort(table, "", filter);
        }


        /// <summary>
        /// Sorts data
        /// </summary>
        /// <param name="table"></param>
        /// <param name="sorting"></param>
        /// <returns></returns>
        public static DataTable Sort(DataTable table, string sorting) {
            return Sort(table, sorting, "");
        }


        /// <summary>
        /// Sorts and filters data
        /// </summary>
        /// <param name="table"></param>
        /// <param name="sorting"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        public static DataTable Sort(DataTable table, string sorting, string filter) {
            // With no sort and no filter the same instance is returned, not a copy.
            if (table == null || (string.IsNullOrEmpty(sorting) && string.IsNullOrEmpty(filter))) {
                return table;
            }
            DataView sorter = new DataView(table, filter, sorting, DataViewRowState.CurrentRows);
            return sorter.ToTable();
        }


        /// <summary>
        /// Trims strings
        /// </summary>
        /// <param name="table"></param>
        public static void TrimStrings(DataTable table) {
            var strIndexes = table.Columns.Cast<DataColumn>().Where(col => col.DataType == typeof(string)).Select(col => col.Ordinal).ToArray();
            if (strIndexes.Length == 0) {
                return;
            }
            foreach (DataRow row in table.Rows) {
                foreach (int index in strIndexes) {
                    string s = row[index] as string;
                    // Only string values are trimmed; DBNull is skipped.
                    if (s != null) {
                        row[index] = s.Trim();
                    }
                }
            }
        }
        #endregion

        #region Manipulate Columns

        /// <summary>
        /// Removes prefix from columns within table. If column already exists without prefix nothing is removed.
        /// </summary>
        /// <param name="table"></param>
        /// <param name="prefix"></param>
        public static void RemovePrefix(DataTable table, string prefix) {
            RemovePrefix(table.Columns, prefix);
        }


        /// <summary>
        /// Removes prefix from columns within collection. If column already exists without prefix nothing is removed.
        /// </summary>
        /// <param name="columns"></param>
        /// <param name="prefix"></param>
        public static void RemovePrefix(DataColumnCollection columns, string prefix) {
            foreach (DataColumn column in columns) {
                // A prefix equal to the whole name leaves an empty name, which is never applied
                // because the collection contains it; renaming does not change membership, so
                // enumeration continues.
                if (column.ColumnName.StartsWith(prefix)) {
                    string name = column.ColumnName.Substring(prefix.Length);
                    if (!columns.Contains(name)) {
                        column.ColumnName = name;
                    }
                }
            }
        }
        #endregion
    }
}
