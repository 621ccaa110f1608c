/*
 * Extension methods that move data between DataTable objects and other shapes: name/value arrays,
 * the LiteDataTable and DetailedTable forms, dynamic rows, typed sequences and delimited text. All
 * name/value overloads end in the DataView overload that takes explicit column names. The lite
 * conversions share GetDataType. It reports a column flagged with the "AttributeType" extended
 * property as HyperLink, so a table sent through ToLiteDataTable and rebuilt with
 * FromLiteDataTable gets its flag back. The CSV methods pair up: ToCSV ends each line with
 * Environment.NewLine, and the string overload of FromCSV splits on that same sequence.
 */
using WelraTro.Toolkit.Types.HyperLink;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Text;

namespace WelraTro.Toolkit.Data
{

    public static class DataTableExtensions
    {
        /// <summary>
        /// A null table gives placeholder text; otherwise the name and counts are shown, e.g.
        /// "[Orders: 3 col(s), 10 row(s)]".
        /// </summary>
        public static string ToDebugString(this DataTable table)
        {
            if (table is null)
            {
                return "*Empty Table*";
            }
            return $"[{table.TableName}: {table.Columns.Count} col(s), {table.Rows.Count} row(s)]";
        }
        public static void TrimStrings(this DataTable table)
        {
            var mystopWatch = Stopwatch.StartNew();
            // Only columns whose DataType is string are visited; DBNull cells fail the string
            // pattern check below and are left untouched.
            var stringColumns = from col in table.Columns.Cast<DataColumn>()
                                where col.DataType == typeof(string)
                                select col.Ordinal;

            foreach (int ord in stringColumns)
            {
                foreach (DataRow row in table.Rows)
                {
                    if (row[ord] is string value)
                    {
                        row[ord] = value.Trim();
                    }
                }
            }
            // The stopwatch started on entry is passed to the performance logger, so the logged
            // time covers the whole trim.
            Logger.Performance.LogInfo(mystopWatch);
        }

        /// <summary>
        /// Goes through the table's DefaultView, so any sort or row filter set on that view shapes
        /// the result.
        /// </summary>
        public static NameValueItem<T>[] ToNameValueItem<T>(this DataTable table)
        {
            return ToNameValueItem<T>(table.DefaultView);
        }
        public static NameValueItem<T>[] ToNameValueItem<T>(this DataTable table, string nameColumn, string valueColumn)
        {
            return ToNameValueItem<T, NameValueItem<T>>(table, nameColumn, valueColumn);
        }
        public static NameValueItem<T>[] ToNameValueItem<T>(this DataView view)
        {
            return ToNameValueItem<T, NameValueItem<T>>(view);
        }
        public static NameValueItem<T>[] ToNameValueItem<T>(this DataView view, string nameColumn, string valueColumn)
        {
            return ToNameValueItem<T, NameValueItem<T>>(view, nameColumn, valueColumn);
        }
        /// <summary>
        /// Without column names, the second column (index 1) supplies names and the first (index 0)
        /// supplies values. For columns Id, Label each item gets Name from Label and Value from Id.
        /// Fewer than two columns throws ArgumentException.
        /// </summary>
        public static U[] ToNameValueItem<T, U>(this DataTable table) where U : NameValueItem<T>, new()
        {
            if (table.Columns.Count < 2)
            {
                throw new ArgumentException("DataTable must contain atleast two columns.");
            }
            return ToNameValueItem<T, U>(table.DefaultView, table.Columns[1].ColumnName, table.Columns[0].ColumnName);
        }
        public static U[] ToNameValueItem<T, U>(this DataTable table, string nameColumn, string valueColumn) where U : NameValueItem<T>, new()
        {
            return ToNameValueItem<T, U>(table.DefaultView, nameColumn, valueColumn);
        }
        public static U[] ToNameValueItem<T, U>(this DataView view) where U : NameValueItem<T>, new()
        {
            if (view.Table.Columns.Count < 2)
            {
                throw new ArgumentException("DataTable must contain atleast two columns.");
            }
            return ToNameValueItem<T, U>(view, view.Table.Columns[1].ColumnName, view.Table.Columns[0].ColumnName);
        }
        /// <summary>
        /// Both columns must exist or ArgumentException names the missing one. Rows follow the
        /// view's order and filter. Name goes through Convert.ToString, so a DBNull cell gives an
        /// empty string. Value is a plain cast to T, so for value types the stored type must match
        /// exactly: an Int32 cell with T as long throws InvalidCastException.
        /// </summary>
        public static U[] ToNameValueItem<T, U>(this DataView view, string nameColumn, string valueColumn) where U : NameValueItem<T>, new()
        {
            if (!view.Table.Columns.Contains(nameColumn))
            {
                throw new ArgumentException(string.Format("DataTable does not contain column with name '{0}'.", nameColumn));
            }
            if (!view.Table.Columns.Contains(valueColumn))
            {
                throw new ArgumentException(string.Format("DataTable does not contain column with name '{0}'.", valueColumn));
            }
            var values = new List<U>(view.Count);
            foreach (DataRowView row in view)
            {
                U nvi = new U();
                nvi.Name = Convert.ToString(row[nameColumn]);
                nvi.Value = (T)row[valueColumn];
                values.Add(nvi);
            }
            return values.ToArray();
        }

        /// <summary>
        /// Null in, null out; columns take their types from GetDataType and rows come from ToRows
        /// with DBNull turned into null.
        /// </summary>
        public static LiteDataTable ToLiteDataTable(this DataTable dt)
        {
            if (dt is null)
            {
                return null;
            }

            var result = new LiteDataTable
            {
                Name = dt.TableName
            };

            result.Columns.AddRange(dt.ToLiteColumns());
            result.Rows.AddRange(dt.ToRows());

            return result;
        }

        public static LiteDataTable ToLiteDataTable(this IEnumerable<string> lines, string tableName)
        {
            var result = new LiteDataTable
            {
                Name = tableName,
                Columns =
                {
                    { "Line", typeof(int) },
                    { "Text", typeof(string) },
                },
            };

            // Numbering starts at 1 and the counter advances inside the Select while AddRange
            // enumerates, so three lines get 1, 2 and 3.
            var i = 1;
            result.Rows.AddRange(lines.Select(l => new object[] { i++, l }));
            return result;
        }
        public static DataTable FromLiteDataTable(this LiteDataTable lite)
        {
            if(lite is null)
            {
                return null;
            }
            var result = new DataTable
            {
                TableName = lite.Name,
            };
            // A HyperLink column type from GetDataType is stored as object and flagged with the
            // "AttributeType" extended property, since the original storage type is not kept.
            result.Columns.AddRange(lite.ToColumns().ToArray());
            foreach (DataColumn col in result.Columns)
            {
                if (col.DataType == typeof(HyperLink))
                {
                    col.DataType = typeof(object);
                    col.ExtendedProperties["AttributeType"] = "HyperLink";
                }
            }
            // Row values are matched to the columns by position, relying on ToColumns keeping the
            // lite column order.
            foreach (object[] row in lite.Rows)
            {
                result.Rows.Add(row);
            }
            return result;
        }

        public static IEnumerable<LiteDataColumn> ToLiteColumns(this DataTable dt)
        {
            return dt.Columns.Cast<DataColumn>().Select(col => new LiteDataColumn(col.ColumnName, GetDataType(col), col.Caption));
        }
        public static IEnumerable<DataColumn> ToColumns(this LiteDataTable lite)
        {
            return lite.Columns.Select(col => new DataColumn(col.Name, col.DataType) { Caption = col.Caption });
        }
        /// <summary>
        /// Rows are produced lazily, one array per row in column order, with each DBNull replaced
        /// by null so LiteDataTable consumers see plain nulls.
        /// </summary>
        public static IEnumerable<object[]> ToRows(this DataTable dt)
        {
            foreach (DataRow row in dt.Rows)
            {
                var itemArr = row.ItemArray;
                for (int i = 0; i < itemArr.Length; i++)
                {
                    if (itemArr[i] == DBNull.Value)
                    {
                        itemArr[i] = null;
                    }
                }
                yield return itemArr;
            }
        }

        /// <summary>
        /// Rows are wrapped one at a time as the sequence is enumerated.
        /// </summary>
        public static IEnumerable<dynamic> AsDynamicEnumerable(this DataTable table)
        {
            foreach (DataRow row in table.Rows)
            {
                yield return row.AsDynamic();
            }
        }
        
        /// <summary>
        /// The flag is compared as text, so any value whose ToString is "HyperLink" counts;
        /// unflagged columns report their storage type.
        /// </summary>
        public static Type GetDataType(DataColumn col)
        {
            object attrType = col.ExtendedProperties["AttributeType"];
            if (attrType != null && attrType.ToString() == "HyperLink")
            {
                return typeof(HyperLink);
            }
            
            return col.DataType;
        }
        /// <summary>
        /// Returns ordinals, e.g. [2] for a table whose third column is flagged as HyperLink.
        /// </summary>
        public static int[] GetHyperLinkCols(DataTable table)
        {
            return table.GetColumns()
                        .Where(c => GetDataType(c) == typeof(HyperLink))
                        .Select(c => c.Ordinal)
                        .ToArray();
        }

        /// <summary>
        /// rowCount and offset are stored as given and not checked against the table; rowCount
        /// defaults to -1.
        /// </summary>
        public static DetailedTable ToDetailedTable(this DataTable dt, int rowCount = -1, int offset = 0)
        {
            var result = new DetailedTable
            {
                Name = dt.TableName,
                RowCount = rowCount,
                Offset = offset,
            };
            result.Columns.AddRange(dt.ToLiteColumns());
            result.Rows.AddRange(dt.ToRows());
            return result;
        }

        public static DataTable ToDataTable<T>(this IEnumerable<T> data, string tableName)
        {
            var result = new DataTable(tableName);

            // Value types and string get a single "Value" column. No type is passed for it, so its
            // DataType is the DataColumn default, string, and each item is stored in that column.
            bool isSimpleValue = typeof(T).IsValueType || typeof(T) == typeof(string);

            if (isSimpleValue) //Simple Value
            {
                var valueColumn = new DataColumn("Value");
                result.Columns.Add(valueColumn);
                foreach (var item in data)
                {
                    result.Rows.Add(new object[] { item });
                }
            }
            else //More Complex Type
            {
                // Other types get one column per property descriptor, with Nullable unwrapped so
                // an int? property becomes an int column that still accepts DBNull.
                var properties = TypeDescriptor.GetProperties(typeof(T));
                foreach (PropertyDescriptor pd in properties)
                {
                    result.Columns.Add(pd.Name, Nullable.GetUnderlyingType(pd.PropertyType) ?? pd.PropertyType);
                }

                foreach (var item in data)
                {
                    var row = result.NewRow();
                    foreach (PropertyDescriptor pd in properties)
                    {
                        // A null property value and a getter that throws both leave DBNull in the
                        // cell, so one failing property does not drop the row.
                        try
                        {
                            row[pd.Name] = pd.GetValue(item) ?? DBNull.Value;
                        }
                        catch (Exception)
                        {
                            row[pd.Name] = DBNull.Value;
                        }
                    }
                    result.Rows.Add(row);
                }
            }

            return result;
        }

        
        public static IEnumerable<DataRow> GetRows(this DataTable table)
        {
            return table.Rows.OfType<DataRow>();
        }
        public static IEnumerable<T> GetRows<T>(this DataTable table, Func<DataRow, T> fct)
        {
            return table.GetRows().Select(fct);
        }
        public static IEnumerable<object[]> GetRowItems(this DataTable table)
        {
            return table.GetRows(r => r.ItemArray);
        }
        public static IEnumerable<DataColumn> GetColumns(this DataTable table)
        {
            return table.Columns.OfType<DataColumn>();
        }
        public static IEnumerable<string> GetColumnNames(this DataTable table)
        {
            return table.GetColumns().Select(c => c.ColumnName);
        }
        public static IEnumerable<T> GetColumns<T>(this DataTable table, Func<DataColumn, T> fct)
        {
            return table.GetColumns().Select(fct);
        }
        /// <summary>
        /// Fields are joined without quoting. If separatorReplacement is given, the separator
        /// inside names and values is replaced, e.g. "a;b" with "," becomes "a,b", so the line
        /// keeps its field count. Null and DBNull cells become empty text.
        /// </summary>
        public static string ToCSV(this DataTable table, string separator = ";", string separatorReplacement = null, bool includeColumnNames = true)
        {
            var results = new StringBuilder();

            // One list is reused for the header and for every row, and it is cleared before each
            // row is built.
            var line = new List<string>();

            if (includeColumnNames)
            {
                foreach (DataColumn col in table.Columns)
                {
                    if (separatorReplacement != null)
                    {
                        line.Add((col.ColumnName ?? "").Replace(separator, separatorReplacement));
                    }
                    else
                    {
                        line.Add(col.ColumnName);
                    }
                }
                results = results.AppendLine(string.Join(separator, line));
            }

            foreach (DataRow row in table.Rows)
            {
                line.Clear();
                foreach (DataColumn col in table.Columns)
                {
                    string val = row[col]?.ToString() ?? "";
                    if (separatorReplacement != null)
                    {
                        line.Add(val.Replace(separator, separatorReplacement));
                    }
                    else
                    {
                        line.Add(val);
                    }
                }
                results = results.AppendLine(string.Join(separator, line));
            }
            return results.ToString();
        }
        public static void WriteCSV(this DataTable table, string path, string separator = ";", string separatorReplacement = null, bool includeColumnNames = true)
        {
            string csvContent = table.ToCSV(separator, separatorReplacement, includeColumnNames);
            File.WriteAllText(path, csvContent);
        }
        public static void FromCSV(this DataTable table, string csvContent, string separator = ";", bool append = false, bool columnNamesExists = true)
        {
            // RemoveEmptyEntries drops blank lines, including the empty piece after a trailing
            // newline, before parsing.
            string[] lines = csvContent.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            table.FromCSV(lines, separator, append, columnNamesExists);
        }
        public static void FromCSV(this DataTable table, string[] lines, string separator = ";", bool append = false, bool columnNamesExists = true)
        {

            // Unless appending, both rows and columns are cleared. lines[0] is always read, so an
            // empty array throws IndexOutOfRangeException.
            if (!append)
            {
                table.Clear();
                table.Columns.Clear();
            }

            string[] header = lines[0].Split(new string[] { separator }, StringSplitOptions.None);
            var columns = new List<string>();
            int i = 0;
            if (columnNamesExists)
            {
                foreach (string col in header)
                {
                    var columnName = col;
                    // An empty header field gets a 32-character GUID name. Names already in the
                    // table are reused rather than added again.
                    if (string.IsNullOrEmpty(col))
                    {
                        columnName = Guid.NewGuid().ToString("N");
                    }
                    if (!table.Columns.Contains(columnName))
                    {
                        table.Columns.Add(columnName);
                    }
                    columns.Add(columnName);
                }
                i = 1;
            }
            else
            {
                // Without names, the first line only sets the field count and is also read as data
                // below. Existing columns are reused by position, and each extra field adds a
                // GUID-named column.
                for (int x = 0; x < header.Length; x++)
                {
                    if (x < table.Columns.Count)
                    {
                        columns.Add(table.Columns[x].ColumnName);
                        continue;
                    }
                    var columnName = Guid.NewGuid().ToString("N");
                    table.Columns.Add(columnName);
                    columns.Add(columnName);
                }
            }

            // i is 1 only when a header line was consumed. Every cell is stored as string text.
            // Each line needs at least as many fields as there are columns or the indexing throws;
            // extra fields are ignored.
            for (; i < lines.Length; i++)
            {
                string[] row = lines[i].Split(new string[] { separator }, StringSplitOptions.None);
                var dr = table.NewRow();
                for (int x = 0; x < columns.Count; x++)
                {
                    dr[columns[x]] = row[x];
                }
                table.Rows.Add(dr);
            }
        }
        public static void LoadCSV(this DataTable table, string path, string separator = ";", bool append = false, bool columnNamesExists = true)
        {
            // File.ReadAllLines splits on any line break and, unlike the string overload, keeps
            // empty lines.
            string[] lines = File.ReadAllLines(path);
            table.FromCSV(lines, separator, append, columnNamesExists);
        }
    }
}
