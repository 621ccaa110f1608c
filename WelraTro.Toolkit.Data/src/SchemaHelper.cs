/*
 * Reads schema metadata by running SQL text that a provider-specific subclass builds, such as
 * table, column, key and relation queries. Each statement goes through a caller-supplied function
 * that turns it into an IDataReader. Each public method builds its statement, reads the rows and
 * maps fixed column positions into names, DataColumnInfo objects, dictionaries or Relation
 * objects. Column-name lists and column info are cached in a per-instance dictionary.
 * PrepareTableColumns can fill the name cache for many tables with one query, and GetColumnNames
 * then serves from it. Create always returns the SQL Server subclass.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using static WelraTro.Toolkit.Logger;

namespace WelraTro.Toolkit.Data
{
    public abstract class SchemaHelper
    {
        #region ' Internal classes '

        /// <summary>
        /// One foreign key link between a referencing column and the column it refers to, filled by
        /// GetRelations.
        /// </summary>
        public class Relation
        {
            public string Constraint_Name;
            public string FK_Table;
            public string FK_Column;
            public string PK_Table;
            public string PK_Column;

            public Relation(string constr, string fkt, string fkc, string pkt, string pkc)
            {
                Constraint_Name = constr;
                FK_Table = fkt;
                FK_Column = fkc;
                PK_Table = pkt;
                PK_Column = pkc;
            }
        }
        #endregion

        /// <summary>
        /// Prefix for cached column-name lists; GetColumnInfo builds its keys as table, tab, schema
        /// instead.
        /// </summary>
        private const string CacheKeyPrefix = "Schemas:";
        /// <summary>
        /// Supplied at construction; every query in this class goes through it.
        /// </summary>
        private readonly Func<string, IDataReader> _getReader;

        protected abstract string BuildComputedColumnsStatement(string table);
        protected abstract string BuildTableNamesStatement(bool includeViews, string database, string schema);
        protected abstract string BuildColumnNamesStatement(string schema, string table);
        protected abstract string BuildDataTypeStatement(string[] tables, string[] columns);
        protected abstract string BuildColumnDefaultStatement(string[] tables, string[] columns);
        protected abstract string BuildTableColumnsStatement(string schema, string[] tables);
        protected abstract string BuildTempColumnNamesStatement(string table);
        protected abstract string BuildPrimaryKeysStatement(string schema, string table);
        protected abstract string BuildRelationsStatement(string schema, string[] tables);
        protected abstract string BuildColumnsExtStatement(string schema, string table);
        protected abstract string BuildColumnExtStatement(string schema, string table, string[] columns);
        protected abstract string BuildDatabasesStatement();

        /// <summary>
        /// Shared by PrepareTableColumns, GetColumnNames and GetColumnInfo. Entries last as long as
        /// the instance, and only GetColumnNames removes one, when it replaces that key.
        /// </summary>
        private readonly Dictionary<string, object> _cache = new Dictionary<string, object>();

        protected SchemaHelper(Func<string, IDataReader> getReader)
        {
            _getReader = getReader;
        }

        public static SchemaHelper Create(Func<string, IDataReader> getReader)
        {
            return new SqlSchemaHelper(getReader);
        }

        public IList<string> GetTableNames()
        {
            return GetTableNames(false, false, null, null);
        }

        /// <summary>
        /// The statement must return the schema in column 0 and the name in column 1. Example: a
        /// row of dbo and Orders gives "dbo.Orders" with includeSchema and "Orders" without. The
        /// parameterless overload passes a null database and schema and leaves views out.
        /// </summary>
        public IList<string> GetTableNames(bool includeSchema, bool includeViews, string database, string schema)
        {
            var l = new List<string>(8);
            var sql = BuildTableNamesStatement(includeViews, database, schema);
            using (var reader = _getReader(sql))
            {
                while (reader.Read())
                {
                    var name = includeSchema ? reader.GetString(0) + "." + reader.GetString(1) : reader.GetString(1);
                    l.Add(name);
                }
            }
            return l;
        }

        /// <summary>
        /// Fills the column-name cache for many tables with one query, but only when no database is
        /// given; with a database it does nothing. Rows go into a DataView sorted by TABLE_NAME so
        /// that FindRows can pick each table's rows, and a table without rows gets an empty list.
        /// Entries already cached are kept. The keys match those GetColumnNames builds for the same
        /// database, schema and table.
        /// </summary>
        public void PrepareTableColumns(string database, string schema, string[] tables)
        {
            if (String.IsNullOrEmpty(database))
            {
                var sql = BuildTableColumnsStatement(schema, tables);
                var all = _getReader(sql).GetTable(null, false);
                var dv = new DataView(all, "", "TABLE_NAME", DataViewRowState.CurrentRows);
                var colIndex = all.Columns["COLUMN_NAME"].Ordinal;
                foreach (var t in tables)
                {
                    var pk = CacheKeyPrefix + Hash.GetCode(database, schema, t);
                    object obj;
                    if (!_cache.TryGetValue(pk, out obj))
                    {
                        obj = dv.FindRows(t).Select(drv => (string) drv[colIndex]).ToList();
                        _cache.Add(pk, obj);
                    }
                }
            }
        }

        public IList<string> GetColumnNames(string schema, string table)
        {
            return GetColumnNames(null, schema, table, true);
        }

        public IList<string> GetColumnNames(string database, string schema, string table)
        {
            return GetColumnNames(database, schema, table, true);
        }

        /// <summary>
        /// 獲取列名列表
        /// </summary>
        /// <param name="database">數據庫實例名</param>
        /// <param name="schema">數據庫概要名</param>
        /// <param name="table">表名或視圖名</param>
        /// <param name="useCache">是否使用緩存</param>
        /// <returns>列名列表</returns>
        public IList<string> GetColumnNames(string database, string schema, string table, bool useCache)
        {
            // Same key format as PrepareTableColumns, so a prepared list is returned here when
            // useCache is true.
            var pk = CacheKeyPrefix + Hash.GetCode(database, schema, table);
            object obj;
            if (useCache && _cache.TryGetValue(pk, out obj))
            {
                return (IList<string>) obj;
            }
            var l = new List<string>(8);
            // SQL Server 的一些視圖如 INFORMATION_SCHEMA 以及 MSsysxxxx 視圖不支持 select top 0
            // 為了兼容特殊視圖使用了原來的獲取列名的方法，先判斷是否在本數據庫中否則
            if (string.IsNullOrEmpty(database))
            {
                var sql = BuildColumnNamesStatement(schema, table);
                using (var reader = _getReader(sql))
                {
                    while (reader.Read())
                    {
                        l.Add(reader.GetString(0));
                    }
                }
            }
            else
            {
                // For another database, runs a query that returns no rows and takes the names from
                // the reader's schema table, where the first column of each row holds a column
                // name.
                var sql = "SELECT TOP 0 * FROM " + StringUtils.JoinDotList(database, schema, table);
                try
                {
                    using (var reader = _getReader(sql))
                    {
                        reader.Read();
                        var st = reader.GetSchemaTable();
                        foreach (DataRow row in st.Rows)
                        {
                            l.Add(row[0].ToString());
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The failure is only logged. The empty list is returned but not cached.
                    Sql.LogWarning(ex);
                    return l;
                }
            }

            // Remove before Add lets a call with useCache false overwrite an existing entry
            // without Add throwing on the duplicate key.
            _cache.Remove(pk);
            _cache.Add(pk, l);
            return l;
        }

        /// <summary>
        /// Cached under a key separate from the column-name keys and, once stored, always served
        /// from the cache, with no way to bypass it. It reuses the column-name statement and reads
        /// it by position: name, native type name, ordinal, and a default value only when a fourth
        /// column is present.
        /// </summary>
        public DataColumnInfoCollection GetColumnInfo(string schema, string table)
        {
            var pk = table + "\t" + schema;
            object obj;
            if (_cache.TryGetValue(pk, out obj))
            {
                return (DataColumnInfoCollection) obj;
            }

            var sql = BuildColumnNamesStatement(schema, table);

            var l = new DataColumnInfoCollection();
            using (var reader = _getReader(sql))
            {
                while (reader.Read())
                {
                    // The ordinal column's database type name picks the getter: smallint is read
                    // as Int16, anything else as Int32.
                    var dt = reader.GetDataTypeName(2);
                    l.Add(new DataColumnInfo
                              {
                                  Name = reader.GetString(0),
                                  NativeDataType = reader.GetString(1),
                                  Ordinal = dt.ToLower().Trim() == "smallint" ? reader.GetInt16(2) : reader.GetInt32(2),
                                  DefaultValue = reader.FieldCount > 3 ? reader.GetValue(3) : null
                              });
                }
            }
            _cache.Add(pk, l);
            return l;
        }

        /// <summary>
        /// Reads an integer of any stored width, choosing the getter from the CLR type name of the
        /// value. Example: a byte 7 has type name "byte" and gives 7, and DBNull gives -1. Any
        /// other type goes through GetInt32.
        /// </summary>
        public int GetIntValue(IDataReader reader, int index)
        {
            var v = -1;
            switch (reader.GetValue(index).GetType().Name.ToLower().Trim())
            {
                case "byte":
                    v = reader.GetByte(index);
                    break;
                case "int16":
                case "smallint":
                    v = reader.GetInt16(index);
                    break;
                case "dbnull":
                    break;
                default:
                    v = reader.GetInt32(index);
                    break;
            }

            return v;
        }

        public DataColumnInfoCollection GetExtendedColumnInfo(string schema, string table)
        {
            var sql = BuildColumnsExtStatement(schema, table);
            return GetExtendedColumnInfo(sql);
        }

        public DataColumnInfoCollection GetExtendedColumnInfo(string schema, string table, string[] columns)
        {
            var sql = BuildColumnExtStatement(schema, table, columns);
            return GetExtendedColumnInfo(sql);
        }

        /// <summary>
        /// Expects the columns in this order: 0 name, 1 ordinal, 2 default, 3 nullability text, 4
        /// native type, 5 length, 6 precision, 8 scale; column 7 is not read. IsNullable is true
        /// only for the text YES, ignoring case and surrounding spaces. Results are not cached.
        /// </summary>
        internal DataColumnInfoCollection GetExtendedColumnInfo(string sql)
        {
            var l = new DataColumnInfoCollection();
            using (var reader = _getReader(sql))
            {
                while (reader.Read())
                {
                    l.Add(new DataColumnInfo
                              {
                                  Name = reader.GetString(0),
                                  NativeDataType = reader.GetString(4),
                                  Ordinal = GetIntValue(reader, 1),
                                  DefaultValue = reader.GetValue(2),
                                  IsNullable = reader.GetString(3).ToUpper().Trim().Equals("YES"),
                                  Length = GetIntValue(reader, 5),
                                  Precision = GetIntValue(reader, 6),
                                  Scale = GetIntValue(reader, 8)
                              });
                }
            }
            return l;
        }

        /// <summary>
        /// Returns the first column of each row the statement yields for the table; the result is
        /// not cached.
        /// </summary>
        public List<string> GetComputedColumns(string table)
        {
            var l = new List<string>();
            var sql = BuildComputedColumnsStatement(table);
            using (var reader = _getReader(sql))
            {
                while (reader.Read())
                {
                    var colName = reader.GetString(0);
                    l.Add(colName);
                }
            }
            return l;
        }

        public List<string> GetDatabaseNames()
        {
            var l = new List<string>();
            var sql = BuildDatabasesStatement();
            using (var reader = _getReader(sql))
            {
                while (reader.Read())
                {
                    var colName = reader.GetString(0);
                    l.Add(colName);
                }
            }
            return l;
        }

        /// <summary>
        /// Keys join the first three returned fields with StringUtils.JoinDotList, and values are
        /// the fourth field's text. Dictionary.Add throws ArgumentException when two rows produce
        /// the same key.
        /// </summary>
        public Dictionary<string, string> GetDataTypes(string[] tables, string[] columns)
        {
            var sql = BuildDataTypeStatement(tables, columns);
            var l = new Dictionary<string, string>();
            using (var reader = _getReader(sql))
            {
                while (reader.Read())
                {
                    var database = reader.GetString(0);
                    var schema = reader.GetString(1);
                    var table = reader.GetString(2);
                    var type = reader.GetString(3);
                    // The statement returns schema, table and column in the first three columns, so
                    // each column of a table gets its own key.
                    l.Add(StringUtils.JoinDotList(database, schema, table), type);
                }
            }
            return l;
        }

        /// <summary>
        /// Same row shape and key rule as GetDataTypes; a DBNull default becomes an empty string.
        /// </summary>
        public Dictionary<string, string> GetColumnDefaultValues(string[] tables, string[] columns)
        {
            var sql = BuildColumnDefaultStatement(tables, columns);
            var l = new Dictionary<string, string>();
            using (var reader = _getReader(sql))
            {
                while (reader.Read())
                {
                    var database = reader.GetString(0);
                    var schema = reader.GetString(1);
                    var table = reader.GetString(2);
                    var value = reader.IsDBNull(3) ? string.Empty : reader.GetString(3);
                    l.Add(StringUtils.JoinDotList(database, schema, table), value);
                }
            }
            return l;
        }

        public string[] GetPrimaryKeys(string schema, string table)
        {
            var sql = BuildPrimaryKeysStatement(schema, table);
            var l = new List<string>(8);
            using (var reader = _getReader(sql))
            {
                while (reader.Read())
                {
                    l.Add(reader.GetString(0));
                }
            }
            return l.ToArray();
        }

        /// <summary>
        /// Passes a null schema, leaving its handling to BuildPrimaryKeysStatement.
        /// </summary>
        public string[] GetPrimaryKeys(string table)
        {
            return GetPrimaryKeys(null, table);
        }

        /// <summary>
        /// Each row must hold five strings: the constraint name, the referencing table and column,
        /// then the referenced table and column. They map in that order onto a Relation.
        /// </summary>
        public Relation[] GetRelations(string schema, string[] tables)
        {
            var l = new List<Relation>();
            var sql = BuildRelationsStatement(schema, tables);
            using (var reader = _getReader(sql))
            {
                while (reader.Read())
                {
                    var p = new Relation(
                        reader.GetString(0),
                        reader.GetString(1),
                        reader.GetString(2),
                        reader.GetString(3),
                        reader.GetString(4)
                        );
                    l.Add(p);
                }
            }
            var ret = new Relation[l.Count];
            l.CopyTo(ret);
            return ret;
        }
    }
}
