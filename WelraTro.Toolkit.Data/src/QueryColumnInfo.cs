/*
 * Turns a data reader's schema table, which has one row per result column, into QueryColumnInfo
 * objects and skips columns marked hidden. From these it builds T-SQL column declarations.
 * QueryColumnDeclarationList runs the schema table through QueryColumnInfoList and then calls
 * GetColumnDeclaration on each entry. Nullable schema cells go through the ReplaceDbNull helpers.
 * ColumnName, DataTypeName, AllowDBNull and DataType are cast directly, and ColumnOrdinal and
 * ColumnSize go through Convert.ToInt32, so a DBNull in any of them throws.
 */
using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;

namespace WelraTro.Toolkit.Data
{
    public class QueryColumnInfoList : List<QueryColumnInfo>
    {
        /// <summary>
        /// The list is filled once here and is not linked to the schema table afterwards.
        /// </summary>
        public QueryColumnInfoList(DataTable schemaTable)
        {
            AddRange(GetColumnInfo(schemaTable));
        }

        /// <summary>
        /// Each row is paired with its hidden flag. If the schema has no IsHidden column the flag
        /// is false, and a DBNull flag becomes null. Only rows whose flag is true are dropped, so
        /// rows flagged true, false and DBNull give two entries. Every other field is read by name,
        /// so a missing schema column makes the DataRow indexer throw.
        /// </summary>
        private static IEnumerable<QueryColumnInfo> GetColumnInfo(DataTable schemaTable)
        {
            return schemaTable.Rows.Cast<DataRow>()
                                   .Select(dr => new
                                   {
                                       dr,
                                       isHidden = schemaTable.Columns.Contains("IsHidden") ? ReplaceDbNullBool(dr["IsHidden"]) : false
                                   })
                                   .Where(c => c.isHidden == null || !c.isHidden.Value)
                                   .Select(c => new QueryColumnInfo
                                   {
                                       ColumnName = (string)c.dr["ColumnName"],
                                       ColumnOrdinal = Convert.ToInt32(c.dr["ColumnOrdinal"]),
                                       ColumnSize = Convert.ToInt32(c.dr["ColumnSize"]),
                                       NumericPrecision = ReplaceDbNullInt(c.dr["NumericPrecision"]),
                                       NumericScale = ReplaceDbNullInt(c.dr["NumericScale"]),
                                       BaseSchemaName = ReplaceDbNullStr(c.dr["BaseSchemaName"]),
                                       BaseTableName = ReplaceDbNullStr(c.dr["BaseTableName"]),
                                       BaseColumnName = ReplaceDbNullStr(c.dr["BaseColumnName"]),
                                       DataTypeName = (string)c.dr["DataTypeName"],
                                       AllowDbNull = (bool)c.dr["AllowDBNull"],
                                       IsKey = ReplaceDbNullBool(c.dr["IsKey"]),
                                       IsAliased = ReplaceDbNullBool(c.dr["IsAliased"]),
                                       IsExpression = ReplaceDbNullBool(c.dr["IsExpression"]),
                                       DataType = (Type)c.dr["DataType"]
                                   });
        }

        /// <summary>
        /// DBNull becomes null; any other value goes through Convert.ToInt32, so a stored short 18
        /// becomes 18.
        /// </summary>
        private static int? ReplaceDbNullInt(object obj)
        {
            return Convert.IsDBNull(obj) ? (int?)null : Convert.ToInt32(obj);
        }

        private static string ReplaceDbNullStr(object obj)
        {
            // DBNull becomes null; any other value is cast to string, so a non-string value throws
            // InvalidCastException.
            return Convert.IsDBNull(obj) ? null : (string)obj;
        }

        private static bool? ReplaceDbNullBool(object obj)
        {
            // DBNull becomes null; any other value is unboxed as bool?, so a value that is not a
            // bool throws.
            return Convert.IsDBNull(obj) ? (bool?)null : (bool?)obj;
        }

        /// <summary>
        /// Returns a new list of names in the same order as this list.
        /// </summary>
        public List<string> GetColumnNames()
        {
            return new List<string>(this.Select(col => col.ColumnName));
        }
    }

    /// <summary>
    /// One result column as described by a reader's schema table.
    /// </summary>
    public class QueryColumnInfo
    {
        public string ColumnName { get; set; }
        public int ColumnOrdinal { get; set; }
        public int ColumnSize { get; set; }
        public int? NumericPrecision { get; set; }
        public int? NumericScale { get; set; }
        public string BaseSchemaName { get; set; }
        public string BaseTableName { get; set; }
        public string BaseColumnName { get; set; }
        public string DataTypeName { get; set; }
        public bool AllowDbNull { get; set; }
        public bool? IsKey { get; set; }
        public bool? IsAliased { get; set; }
        public bool? IsExpression { get; set; }
        public Type DataType { get; set; }

        /// <summary>
        /// T-SQL column definition, e.g. "[Name] nvarchar(50) NOT NULL"; sizes over 8000 give (max).
        /// </summary>
        public string GetColumnDeclaration()
        {
            // The type name keeps its original casing; only the switch comparison is lowercased.
            // For example, "nvarchar" with size 50 gives "nvarchar(50)", while a size of
            // 2147483647 gives "nvarchar(max)". Decimal with precision 18 and scale 2 gives
            // "decimal(18, 2)", and types not listed, such as "int", get no suffix.
            var type = DataTypeName;
            switch (type.ToLowerInvariant())
            {
                case "char":
                case "varchar":
                case "nchar":
                case "nvarchar":
                case "binary":
                case "varbinary":
                    type += ColumnSize > 8000 ? "(max)" : "(" + ColumnSize + ")";
                    break;
                case "decimal":
                case "numeric":
                    type += "(" + NumericPrecision + ", " + NumericScale + ")";
                    break;
            }
            // Doubling "]" keeps the bracket quoting intact, so a column named a]b becomes [a]]b].
            // For example, Name, nvarchar(50) and AllowDbNull false give "[Name] nvarchar(50) NOT
            // NULL".
            return "[" + ColumnName.Replace("]", "]]") + "] " + type + (AllowDbNull ? " NULL" : " NOT NULL");
        }
    }

    public class QueryColumnDeclarationList : List<string>
    {
        /// <summary>
        /// One declaration per column that is not hidden, in schema row order.
        /// </summary>
        public QueryColumnDeclarationList(DataTable schemaTable)
        {
            AddRange(from qci in new QueryColumnInfoList(schemaTable)
                     select qci.GetColumnDeclaration());
        }
    }
}
