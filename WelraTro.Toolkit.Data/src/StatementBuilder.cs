/*
 * Shared base for building SQL text. Subclasses supply the dialect-specific statements: select,
 * insert, update, delete, existence checks and table creation. This class holds the identifier
 * quote characters, parameter token and optional collation given at construction. It also offers
 * helpers that quote names and assemble column, parameter, SET and WHERE lists. GetTableSpec is a
 * static helper that always uses square brackets.
 */
using System;
using System.Linq;
using System.Text;
using static WelraTro.Toolkit.Logger;

namespace WelraTro.Toolkit.Data
{
    public abstract class StatementBuilder : IDisposable
    {
        #region public static members

        internal const string ORIGINAL_PREFIX = "org_";

        #endregion

        #region abstract members

        public abstract string MakeAlias(string alias);

        public abstract string ColumnNull(string colname, string defaultValue, string alias);

        public abstract string BuildInList(Array values, Type dataType);

        public abstract string BuildConstant(object obj);

        public abstract string BuildSelectStatement(string table, string tableSchema, string database, string[] columns,
                                                    string[] conditionColumns);

        public abstract string BuildInsertStatement(string table, string tableSchema, string database, string[] columns);

        public abstract string BuildInsertStatement(string table, string tableSchema, string database, string[] columns,
                                                    bool shortParameters);

        public abstract string BuildUpdateStatement(string table, string tableSchema, string database, string[] columns,
                                                    string[] conditionColumns);

        public abstract string BuildDeleteStatement(string table, string tableSchema, string database,
                                                    string[] conditionColumns);

        /// <summary>
        /// 生成檢查表達式
        /// </summary>
        /// <param name="table">表名</param>
        /// <param name="tableSchema">表的概要名</param>
        /// <param name="database">數據庫實例名</param>
        /// <returns>檢查表達式</returns>
        public abstract string BuildTableExistsStatement(string table, string tableSchema, string database);

        public abstract string BuildColumnExistsStatement(string table, string tableSchema, string database,
                                                          string column);

        public abstract string BuildCreateTableStatement(string table, string tableSchema, string database,
                                                         DataColumnInfoCollection columns, string[] pkColumns);

        #endregion

        /// <summary>
        /// Slot 0 is the opening quote and slot 1 the closing quote; IdentifierPrefix and
        /// IdentifierSuffix read and write these slots.
        /// </summary>
        private readonly char[] m_identifierQuoteChars = new char[2];

        protected StatementBuilder(char identifierPrefix, char identifierSuffix, string paramToken,
            string collation = null)
        {
            m_identifierQuoteChars[0] = identifierPrefix;
            m_identifierQuoteChars[1] = identifierSuffix;
            this.ParameterToken = paramToken;
            this.Collation = collation;
        }

        public char IdentifierPrefix
        {
            get { return m_identifierQuoteChars[0]; }
            set { m_identifierQuoteChars[0] = value; }
        }

        public char IdentifierSuffix
        {
            get { return m_identifierQuoteChars[1]; }
            set { m_identifierQuoteChars[1] = value; }
        }

        public string ParameterToken { get; set; }

        public string ParamNameToken { get; set; }

        /// <summary>
        /// 創建生成列名
        /// </summary>
        /// <param name="colname">列名</param>
        /// <returns></returns>
        public string MakeColumn(string colname)
        {
            // Wraps the name exactly as given; for example, prefix [ and suffix ] turn Name into
            // [Name].
            return IdentifierPrefix + colname + IdentifierSuffix;
        }

        /// <summary>
        /// 創建生成列名
        /// </summary>
        /// <param name="colname">列名</param>
        /// <param name="alias">列別名</param>
        /// <returns></returns>
        public string MakeColumn(string colname, string alias)
        {
            return MakeColumn(colname) + MakeAlias(alias);
        }

        /// <summary>
        /// 創建查詢列名列表
        /// </summary>
        /// <param name="columns">列名列表</param>
        /// <param name="startIndex">起始索引</param>
        /// <returns></returns>
        public string BuildColumnList(string[] columns, int startIndex)
        {
            // Quotes the columns from startIndex to the end, one per tab-indented line. Example
            // with [ and ]: a, b, c from index 1 gives a tab, [b], a comma and newline, then a tab
            // and [c].
            return $"\t{IdentifierPrefix}{string.Join(IdentifierSuffix + ",\n\t" + IdentifierPrefix, columns, startIndex, columns.Length - startIndex)}{IdentifierSuffix}";
        }

        public string BuildParameterList(string[] columns)
        {
            // Puts the parameter token before each column; with @, the columns a and b give @a,@b.
            return ParameterToken + string.Join(',' + ParameterToken, columns);
        }

        public string BuildSetList(string[] columns)
        {
            return BuildList(columns, 0, columns.Length, string.Empty, ",");
        }

        public string BuildWhereList(string[] columns)
        {
            return BuildWhereList(columns, 0, columns.Length, string.Empty);
        }

        public string BuildWhereList(string[] columns, string paramNamePrefix)
        {
            return BuildWhereList(columns, 0, columns.Length, paramNamePrefix);
        }

        public string BuildWhereList(string[] columns, int startIndex, int length, string paramNamePrefix)
        {
            return BuildList(columns, startIndex, length, paramNamePrefix, " AND ");
        }

        protected string BuildList(string[] columns, int startIndex, int length, string paramNamePrefix, string separator)
        {
            var sb = new StringBuilder(127);

            for (var i = startIndex; i < startIndex + length; i++)
            {
                sb.AppendFormat("\t{0}{1}{2}={3}{4}{5}{6}\n",
                                IdentifierPrefix, columns[i], IdentifierSuffix,
                                ParameterToken, paramNamePrefix, columns[i], separator);
            }
            return sb.Length == 0 ? string.Empty : sb.ToString(0, sb.Length - separator.Length - 1);
        }

        /// <summary>
        /// Uses square brackets regardless of the configured quote characters. Examples: Orders
        /// alone gives [Orders], and with schema dbo gives [dbo].[Orders]. With database Sales and
        /// no schema it gives [Sales]..[Orders], because the empty schema leaves two dots.
        /// </summary>
        public static string GetTableSpec(string table, string tableSchema, string database = null)
        {
            if (string.IsNullOrEmpty(database))
            {
                return string.IsNullOrEmpty(tableSchema)
                           ? string.Format("[{0}]", table)
                           : string.Format("[{0}].[{1}]", tableSchema, table);
            }

            if (!string.IsNullOrEmpty(tableSchema))
            {
                tableSchema = "[" + tableSchema + "]";
            }
            return string.Format("[{0}].{1}.[{2}]", database, tableSchema, table);
        }

        public void Dispose()
        {

        }

        /// <summary>
        /// Optional collation passed to the constructor, null by default, for subclasses to use.
        /// </summary>
        protected string Collation { get; }
    }
}
