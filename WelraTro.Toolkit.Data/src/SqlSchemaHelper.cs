// SQL Server catalog queries for SchemaHelper; the reader delegate takes SQL text only, so names go in as escaped N'' literals.
using System;
using System.Data;
using System.Linq;

namespace WelraTro.Toolkit.Data
{
    /// <summary>
    /// Each override returns SQL text and runs nothing itself. Every name a caller supplies enters
    /// the text through Literal or List, and the database name enters through bracket quoting.
    /// </summary>
    public class SqlSchemaHelper : SchemaHelper
    {
        /// <summary>
        /// This is the shared head of the two column-detail queries; callers append the condition
        /// and the ordering.
        /// </summary>
        const string ColumnsExt = "SELECT COLUMN_NAME, ORDINAL_POSITION, COLUMN_DEFAULT, IS_NULLABLE, DATA_TYPE, CHARACTER_MAXIMUM_LENGTH, NUMERIC_PRECISION, NUMERIC_PRECISION_RADIX, NUMERIC_SCALE FROM INFORMATION_SCHEMA.COLUMNS WHERE ";
        /// <summary>
        /// {1} appears twice, so string.Format puts the same list into both tests. A table given as
        /// "dbo.Orders" matches the concatenated schema and name, and one given as "Orders" matches
        /// the bare name.
        /// </summary>
        const string ColumnValues = "SELECT TABLE_SCHEMA, TABLE_NAME, COLUMN_NAME, {0} FROM INFORMATION_SCHEMA.COLUMNS WHERE (TABLE_SCHEMA + '.' + TABLE_NAME IN {1} OR TABLE_NAME IN {1}) AND COLUMN_NAME IN {2}";

        public SqlSchemaHelper(Func<string, IDataReader> getReader) : base(getReader)
        {
        }

        static string Literal(string value)
        {
            // Doubling single quotes keeps the value inside the literal: O'Brien becomes
            // N'O''Brien'.
            return "N'" + value.Replace("'", "''") + "'";
        }

        /// <summary>
        /// Brackets are dropped from the names; an empty list matches nothing.
        /// </summary>
        static string List(string[] values)
        {
            // Brackets are removed before quoting, so [dbo].[Orders] becomes N'dbo.Orders'. An
            // empty array yields (NULL) because SQL Server rejects IN ().
            return values.Length == 0 ? "(NULL)" : "(" + string.Join(", ", values.Select(v => Literal(v.Replace("[", "").Replace("]", "")))) + ")";
        }

        static string TableFilter(string prefix, string schema, string table)
        {
            // The prefix qualifies both columns in joined queries, as the primary-key query does
            // with "c.". With no schema only the name is tested, so same-named tables in several
            // schemas all match.
            return prefix + "TABLE_NAME = " + Literal(table) + (string.IsNullOrEmpty(schema) ? "" : " AND " + prefix + "TABLE_SCHEMA = " + Literal(schema));
        }

        protected override string BuildComputedColumnsStatement(string table)
        {
            // OBJECT_ID resolves the name in the current database, so the table may also carry a
            // schema, as in dbo.Orders.
            return "SELECT name FROM sys.computed_columns WHERE object_id = OBJECT_ID(" + Literal(table) + ") ORDER BY column_id";
        }

        protected override string BuildTableNamesStatement(bool includeViews, string database, string schema)
        {
            // A database name reads that database's INFORMATION_SCHEMA through a three-part name,
            // and doubling ] keeps the name inside its brackets. 'VIEW' joins the type list only
            // when includeViews is true.
            return "SELECT TABLE_SCHEMA, TABLE_NAME FROM " + (string.IsNullOrEmpty(database) ? "" : "[" + database.Replace("]", "]]") + "].")
                + "INFORMATION_SCHEMA.TABLES WHERE TABLE_TYPE IN ('BASE TABLE'" + (includeViews ? ", 'VIEW')" : ")")
                + (string.IsNullOrEmpty(schema) ? "" : " AND TABLE_SCHEMA = " + Literal(schema)) + " ORDER BY TABLE_SCHEMA, TABLE_NAME";
        }

        protected override string BuildColumnNamesStatement(string schema, string table)
        {
            return "SELECT COLUMN_NAME, DATA_TYPE, ORDINAL_POSITION, COLUMN_DEFAULT FROM INFORMATION_SCHEMA.COLUMNS WHERE " + TableFilter("", schema, table) + " ORDER BY ORDINAL_POSITION";
        }

        /// <summary>
        /// Rows: schema, table, column, type; tables may be given as "schema.table" or "table".
        /// </summary>
        protected override string BuildDataTypeStatement(string[] tables, string[] columns)
        {
            return string.Format(ColumnValues, "DATA_TYPE", List(tables), List(columns));
        }

        protected override string BuildColumnDefaultStatement(string[] tables, string[] columns)
        {
            return string.Format(ColumnValues, "COLUMN_DEFAULT", List(tables), List(columns));
        }

        protected override string BuildTableColumnsStatement(string schema, string[] tables)
        {
            return "SELECT TABLE_NAME, COLUMN_NAME FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_SCHEMA = " + Literal(schema) + " AND TABLE_NAME IN " + List(tables) + " ORDER BY TABLE_NAME, ORDINAL_POSITION";
        }

        protected override string BuildTempColumnNamesStatement(string table)
        {
            // Temporary tables live in tempdb, so OBJECT_ID gets the name with a tempdb.. prefix:
            // #work becomes N'tempdb..#work'.
            return "SELECT name FROM tempdb.sys.columns WHERE object_id = OBJECT_ID(" + Literal("tempdb.." + table) + ") ORDER BY column_id";
        }

        protected override string BuildPrimaryKeysStatement(string schema, string table)
        {
            // The join on both constraint schema and name ties each key column to its primary-key
            // constraint. Ordering by ORDINAL_POSITION returns a composite key in key order.
            return "SELECT k.COLUMN_NAME FROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS c JOIN INFORMATION_SCHEMA.KEY_COLUMN_USAGE k ON k.CONSTRAINT_SCHEMA = c.CONSTRAINT_SCHEMA AND k.CONSTRAINT_NAME = c.CONSTRAINT_NAME"
                + " WHERE c.CONSTRAINT_TYPE = 'PRIMARY KEY' AND " + TableFilter("c.", schema, table) + " ORDER BY k.ORDINAL_POSITION";
        }

        /// <summary>
        /// Foreign keys between the given tables: constraint, FK table, FK column, PK table, PK column.
        /// </summary>
        protected override string BuildRelationsStatement(string schema, string[] tables)
        {
            // Matching ORDINAL_POSITION pairs each foreign-key column with the referenced column
            // at the same position of a composite key. Both tables must be in the list, but only
            // the foreign-key side is filtered by schema.
            return "SELECT r.CONSTRAINT_NAME, f.TABLE_NAME, f.COLUMN_NAME, p.TABLE_NAME, p.COLUMN_NAME FROM INFORMATION_SCHEMA.REFERENTIAL_CONSTRAINTS r"
                + " JOIN INFORMATION_SCHEMA.KEY_COLUMN_USAGE f ON f.CONSTRAINT_SCHEMA = r.CONSTRAINT_SCHEMA AND f.CONSTRAINT_NAME = r.CONSTRAINT_NAME"
                + " JOIN INFORMATION_SCHEMA.KEY_COLUMN_USAGE p ON p.CONSTRAINT_SCHEMA = r.UNIQUE_CONSTRAINT_SCHEMA AND p.CONSTRAINT_NAME = r.UNIQUE_CONSTRAINT_NAME AND p.ORDINAL_POSITION = f.ORDINAL_POSITION"
                + " WHERE f.TABLE_SCHEMA = " + Literal(schema) + " AND f.TABLE_NAME IN " + List(tables) + " AND p.TABLE_NAME IN " + List(tables);
        }

        protected override string BuildColumnsExtStatement(string schema, string table)
        {
            return ColumnsExt + TableFilter("", schema, table) + " ORDER BY ORDINAL_POSITION";
        }

        protected override string BuildColumnExtStatement(string schema, string table, string[] columns)
        {
            // This is the full column query limited to the named columns.
            return ColumnsExt + TableFilter("", schema, table) + " AND COLUMN_NAME IN " + List(columns) + " ORDER BY ORDINAL_POSITION";
        }

        protected override string BuildDatabasesStatement()
        {
            return "SELECT name FROM sys.databases ORDER BY name";
        }
    }
}
