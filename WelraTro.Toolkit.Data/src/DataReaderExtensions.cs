/*
 * Extension methods that turn an IDataReader into other shapes: object arrays, DataTables,
 * LiteDataTables, dictionaries, mapped entities, name-value collections and XML strings. Most
 * paths go through AsEnumerable, which advances the reader, then GetRows or GetDictionaryRows copy
 * each record before the reader moves on. The reader is shared, forward-only state, so each rows
 * sequence can be enumerated only once. Many converters dispose the reader, and they fully
 * materialize rows inside the using block so reading finishes before disposal.
 */
using WelraTro.Toolkit.IO;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;

namespace WelraTro.Toolkit.Data
{
    public static class DataReaderExtensions
    {
        /// <summary>
        /// A negative orderBy returns rows in reader order. Otherwise OrderBy buffers every row
        /// before the first is yielded, and DbNullComparer places DBNull values first when
        /// ascending and last when descending.
        /// </summary>
        public static IEnumerable<object[]> Sort(this IDataReader reader, int orderBy = -1, bool descending = false)
        
            => orderBy >= 0
                ? descending

                    ? GetRows(reader)
                    .OrderByDescending(r => r[orderBy], DbNullComparer)

                    : GetRows(reader)
                    .OrderBy(r => r[orderBy], DbNullComparer)

                : GetRows(reader);


        /// <summary>
        /// An empty or null column name maps to -1, which means unsorted.
        /// </summary>
        public static DataTable GetTable(this IDataReader reader, string orderBy = null, bool descending = false)
            => GetTable(reader, string.IsNullOrEmpty(orderBy) ? -1 : reader.GetOrdinal(orderBy), descending);
        public static DataTable GetTable(this IDataReader reader, int orderBy, bool descending = false)
        {
            // The finally block disposes the reader even when reading or sorting throws, so the
            // caller must not reuse it.
            try
            {
                var t = CreateTable(reader);
                foreach (var row in Sort(reader, orderBy, descending))
                    t.Rows.Add(row);
                return t;
            }
            finally
            {
                reader.Dispose();
            }
        }
        /// <summary>
        /// Builds only the schema and reads no rows.
        /// </summary>
        public static DataTable CreateTable(this IDataReader reader, string tableName = null)
        {
            var t = new DataTable(tableName);
            for (var i = 0; i < reader.FieldCount; i++)
            {
                var columnName = reader.GetName(i);
                // Duplicate names get a numeric suffix: for columns Id, Id, Id the second becomes
                // Id1 and the third becomes Id2. The suffix search stops at 100.
                if (HasColumn(t, columnName))
                {
                    int n = 1;
                    while (HasColumn(t, columnName + n))
                    {
                        if (n >= 100) break;
                        n++;
                    }
                    columnName += n;
                }
                var type = reader.GetFieldType(i);

                // DataColumn cannot hold Nullable<T>, so nullable field types are unwrapped to
                // their underlying type.
                var c = t.Columns.Add(columnName, Nullable.GetUnderlyingType(type) ?? type);
                
                if((Nullable.GetUnderlyingType(type) ?? type) == typeof(decimal))
                { // Add precision and scale metadata for decimal columns
                    c.ExtendedProperties["prec"] = 38;
                    c.ExtendedProperties["scale"] = 10;
                }
            }
            return t;
        }
        /// <summary>
        /// Keeps only the first column of each row, and only from the current result set. The
        /// reader is disposed afterwards.
        /// </summary>
        public static ReadOnlyCollection<object> ReadToList(this IDataReader reader)
        {
            var list = new List<object>();
            using(reader)
            while (reader.Read())
                list.Add(reader[0]);
            return new ReadOnlyCollection<object>(list);
        }
        
        /// <summary>
        /// DBNull compares lower than any value. Two non-null values use the default comparer, so
        /// they must be mutually comparable.
        /// </summary>
        private static readonly IComparer<object> DbNullComparer = Comparer<object>.Create((x, y) =>
            Convert.IsDBNull(x) ? (Convert.IsDBNull(y) ? 0 : -1)
            : Convert.IsDBNull(y) ? 1
            : Comparer<object>.Default.Compare(x, y));

        private static bool HasColumn(DataTable table, string columnName)
            => table.GetColumns().Any(c => c.ColumnName == columnName);

        /// <summary>
        /// Yields the same reader instance on every step, so each record is valid only until the
        /// next Read. Because this is an iterator, the null check runs on the first MoveNext rather
        /// than at the call.
        /// </summary>
        public static IEnumerable<IDataRecord> AsEnumerable(this IDataReader source)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));

            while (source.Read())
                yield return source;
        }
        /// <summary>
        /// The whole body, including the mapping, runs lazily on the first MoveNext. A property
        /// with no FieldMappingAttribute maps to the field with its own name, and a NotMapped
        /// property is skipped.
        /// </summary>
        public static IEnumerable<TEntity> AsEnumerable<TEntity>(this IDataReader reader) where TEntity : class, new()
        {
            var fieldNames = Enumerable.Range(0, reader.FieldCount).Select(i => reader.GetName(i)).ToArray();

            // Single throws if a mapped property matches no field or more than one field.
            // ToDictionary throws if two properties resolve to the same field.
            var props = typeof(TEntity).GetProperties().Select(p => new { p, notMapped = p.GetCustomAttribute<NotMappedAttribute>() != null })
                .Select(c => new 
                {
                    p = c.p,
                    att = c.notMapped ? null
                    : c.p.GetCustomAttribute<FieldMappingAttribute>() ?? new FieldMappingAttribute(c.p.Name)
                })
                .Select(c => new
                {
                    c.p,
                    att = c.att,
                    name = c.att == null ? null
                        : c.att is EndsWithFieldMappingAttribute
                        ? fieldNames.Single(f => f.EndsWithInvariant("." + (c.att.Name ?? c.p.Name), true))
                        : fieldNames.Single(f => f.EqualsInvariant(c.att.Name ?? c.p.Name))
                })
                .Where(c => !string.IsNullOrEmpty(c.name)).Select(c => new { FieldName = c.name, Property = c.p })
                .ToDictionary(i => i.FieldName, i => i.Property);

            // Reader fields that no property claims are logged as a warning, not treated as an
            // error.
            var mappedFields = fieldNames.Intersect(props.Keys.ToArray()).ToArray();
            if(mappedFields.Length != fieldNames.Length)
                Logger.Global.LogWarning("Fields not mapped to '" + typeof(TEntity).Name + "': "
                    + string.Join(",", fieldNames.Except(props.Keys.ToArray()).ToArray()) + "'");
            
            while (reader.Read())
            {
                var nt = new TEntity();
                foreach (var f in mappedFields)
                {
                    var val = reader[f];
                    // Null and DBNull leave the property at its default. Other values are set as
                    // read, so the property type must accept the reader's runtime type.
                    if (val == null || val == DBNull.Value) continue;

                    props[f].SetValue(nt, val);
                }
                yield return nt;
            }
        }

        /// <summary>
        /// Yields the first column of every row across all result sets, moving to the next set with
        /// NextResult.
        /// </summary>
        public static IEnumerable<object> GetValues(this IDataReader source)
        {
            do
                while (source.Read())
                    yield return source[0];
            while (source.NextResult());
        }
        /// <summary>
        /// Each row gets a fresh array, so rows stay valid after the reader advances and can be
        /// buffered by Sort or ToList. Skip and Take are applied to records before they are copied.
        /// </summary>
        public static IEnumerable<object[]> GetRows(this IDataReader source, IEnumerable<string> columnNames = null, int skip = 0, int take = int.MaxValue)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));

            var ds = source.AsEnumerable().Skip(skip).Take(take);

            var fc = source.FieldCount;

            if (columnNames == null)
                return ds.Select(record =>
                {
                    var items = new object[fc];
                    record.GetValues(items);
                    return items;
                });

            // Ordinals are resolved once, up front. For example, with columns a, b, c and
            // columnNames ["c", "a"], indexes is [2, 0] and each row becomes [c, a].
            var indexes = columnNames.Select(c => source.GetOrdinal(c)).ToArray();
            return ds.Select(record =>
            {
                var items = new object[fc];
                record.GetValues(items);
                return indexes.Select(i => items[i]).ToArray();
            });
        }
        /// <summary>
        /// Columns whose value is DBNull are left out of a row's dictionary, so keys vary from row
        /// to row. Duplicate column names make ToDictionary throw.
        /// </summary>
        public static IEnumerable<Dictionary<string, object>> GetDictionaryRows(this IDataReader source, int skip = 0, int take = int.MaxValue)
        {
            var fc = source.FieldCount;

            var range = Enumerable.Range(0, fc).ToArray();
            var names = range.Select(i => source.GetName(i)).ToArray();
            
            return source.AsEnumerable().Skip(skip).Take(take).Select(record =>
                range.Where(i => !record.IsDBNull(i))
                .ToDictionary(i => names[i], record.GetValue));
        }

        public static LiteDataTable ToLiteDataTable(this IDataReader reader, string tableName = null)
        {
            // Fill calls ToList, so all rows are read before the using block disposes the reader.
            using (reader)
            {
                var table = new LiteDataTable(tableName);
                Fill(reader, table);
                return table;
            }
        }
        public static void Fill(this IDataReader reader, LiteDataTable table)
        {
            var c = new LiteColumnCollection();
            for (var i = 0; i < reader.FieldCount; i++)
                c.Add(reader.GetName(i), reader.GetFieldType(i), null);

            table.Columns = c;
            // Columns are replaced before the rows are assigned, so the schema always comes from
            // this reader.
            table.Rows = GetRows(reader).ToList();
        }
        public static Dictionary<string, object>[] ToDictionaries(this IDataReader reader)
        {
            // ToArray forces the lazy rows inside the using block. Returning the bare sequence
            // would read from a disposed reader.
            using (reader)
                return GetDictionaryRows(reader).ToArray();
        }
        public static IDictionary<TKey, TValue> ToDictionary<TKey, TValue>(this IDataReader reader, Func<IDataRecord, TKey> getKey, Func<IDataRecord, TValue> getValue)
        {
            var dict = new Dictionary<TKey, TValue>();
            using (reader)
                foreach (var r in AsEnumerable(reader))
                    dict.Add(getKey(r), getValue(r));
            return dict;
        }
        public static NameValueItemCollection[] ToNameValues(this IDataReader reader)
        {
            using (reader)
                return GetDictionaryRows(reader).Select(row =>
                {
                    var n = new NameValueItemCollection();
                    foreach (var el in row)
                        n.Add(el.Key, el.Value);
                    return n;
                }).ToArray();
        }
        public static SerializableDictionary<string, object>[] ToAnonymous(this IDataReader reader)
        {
            using (reader)
                return GetDictionaryRows(reader).Select(row =>
                {
                    SerializableDictionary<string, object> o = new SerializableDictionary<string, object>();
                    foreach (var el in row)
                        o.Add(el.Key, el.Value);
                    return o;
                }).ToArray();
        }
        

        /// <summary>
        /// Each non-null column becomes a child element of its item, named after the column.
        /// </summary>
        public static string ToXmlElements(this IDataReader reader)
            => ToXml(reader, (xmlWriter, value) =>
            {
                xmlWriter.WriteStartElement(value.Key);
                // Prefixing string.Empty turns a null ToString result into an empty string.
                xmlWriter.WriteString(string.Empty + value.Value?.ToString());
                xmlWriter.WriteEndElement();
            });
        /// <summary>
        /// Each non-null column becomes an attribute on its item element.
        /// </summary>
        public static string ToXmlAttributes(this IDataReader reader)
            => ToXml(reader, (xmlWriter, value) =>
            {
                xmlWriter.WriteAttributeString(value.Key, string.Empty + value.Value?.ToString());
            });

        /// <summary>
        /// Produces an items root with one item element per row. The perValue callback writes the
        /// columns of that row.
        /// </summary>
        private static string ToXml(this IDataReader reader, Action<XmlTextWriter, KeyValuePair<string, object>> perValue)
        {
            var stringBuilder = new StringBuilder();
            using (var sw = new StringWriterWithEncoding(stringBuilder, Encoding.UTF8))
            using (var xmlWriter = new XmlTextWriter(sw))
            using (reader)
            {
                xmlWriter.WriteStartDocument();
                xmlWriter.WriteStartElement("items");

                foreach (var row in GetDictionaryRows(reader))
                {
                    xmlWriter.WriteStartElement("item");
                    foreach (var value in row)
                        perValue(xmlWriter, value);

                    xmlWriter.WriteEndElement();
                }
                xmlWriter.WriteEndElement();
                xmlWriter.WriteEndDocument();
            }
            // The string is read only after the using blocks have disposed the writers, so all
            // buffered output has been flushed into the builder.
            return stringBuilder.ToString();
        }
    }

    public static class DataRecordExtensions
    {
        /// <summary>
        /// With column ordinals, returns just those values in the order given; for example, [2, 0]
        /// gives [value2, value0]. With null, returns every value.
        /// </summary>
        public static object[] GetItems(this IDataRecord reader, int[] columns = null)
            => columns == null
                ? GetAllItems(reader)
                : columns.Select(c => reader[c]).ToArray();

        private static object[] GetAllItems(IDataRecord reader)
        {
            var items = new object[reader.FieldCount];
            reader.GetValues(items);
            return items;
        }
        /// <summary>
        /// Lazy, so FieldCount and the names are read when the sequence is enumerated, not when
        /// this is called.
        /// </summary>
        public static IEnumerable<string> GetFieldNames(this IDataRecord record)
        {
            for (var i = 0; i < record.FieldCount; i++)
                yield return record.GetName(i);

        }
    }
}
