/*
 * Renders query objects as SQL Server T-SQL on top of the shared SqlRenderer base. Each public
 * render method first validates the query, then writes clauses into a StringBuilder in SQL order
 * through the base helpers. The result is T-SQL such as ISNULL, TOP, WITH CUBE/ROLLUP and
 * sp_rename, or an INFORMATION_SCHEMA existence check before a DROP. An optional collation is
 * added to text column definitions and to DefaultStringType. The Constant override decides how
 * numbers, strings, dates and booleans are written as literals.
 */
using System;
using System.Linq;
using System.Text;
using System.Globalization;
using System.Text.RegularExpressions;

namespace WelraTro.Toolkit.Data.Render
{
    public class SqlServerRenderer : SqlRenderer
    {
        private static readonly Regex RegexTrimWith = new Regex(@"^\s*WITH\s*", RegexOptions.IgnoreCase);

        public string Collation { get; set; }
        public bool DisableUnicodePrefix { get; set; }
        public SqlServerRenderer()
            : this(null)
        {

        }

        /// <summary>
        /// A null collation means TableColumn and DefaultStringType add no COLLATE clause.
        /// </summary>
        public SqlServerRenderer(string collation)
            : base('[', ']', "@")
        {
            Collation = collation;
        }

        protected override void IfNull(StringBuilder builder, SqlExpression expr)
        {
            builder.Append("ISNULL(");
            Expression(builder, expr.SubExpr1, false);
            builder.Append(", ");
            Expression(builder, expr.SubExpr2, false);
            builder.Append(")");
        }

        /// <summary>
        /// Public selects always keep ORDER BY; the private overload can leave it out when the
        /// select is wrapped in another statement.
        /// </summary>
        public override string RenderSelect(SelectQuery query)
        {
            return RenderSelect(query, true);
        }

        public override void Validate(QueryStatement query)
        {
            query.Validate();
        }

        /// <summary>
        /// Clause order here is the T-SQL order: WITH, SELECT [DISTINCT] [TOP n], columns, optional
        /// INTO, FROM, WHERE, GROUP BY, CUBE/ROLLUP, HAVING, ORDER BY.
        /// </summary>
        string RenderSelect(SelectQuery query, bool renderOrderBy)
        {
            Validate(query);
            var builder = new StringBuilder();
            With(builder, query.WithClause.WithCollection);
            Select(builder, query.Distinct);
            // -1 marks "no TOP"; a Top of 0 is still written as TOP 0.
            if (query.Top > -1)
            {
                builder.AppendFormat("TOP {0} ", query.Top);
            }
            this.SelectColumns(builder, query.Columns);
            if (!string.IsNullOrEmpty(query.IntoClause.Table))
            {
                this.IntoClause(builder, query.IntoClause.TableSpace, query.IntoClause.Table);
            }
            this.FromClause(builder, query.FromClause, query.TableSpace);
            Where(builder, query.WherePhrase);
     
            // The where condition goes to a separate builder first so that WhereSql keeps it apart
            // from the full statement. After RenderRowCount, WhereSql holds the outer count
            // query's condition, because that is rendered last.
            var whereSqlBuilder = new StringBuilder();
            this.WhereClause(whereSqlBuilder, query.WherePhrase);
            this.WhereSql = whereSqlBuilder.ToString();
            builder.Append(this.WhereSql);

            GroupBy(builder, query.GroupByTerms);
            GroupByTerms(builder, query.GroupByTerms);
            // Cube wins when both flags are set; only one modifier is written.
            if (query.GroupByWithCube)
            {
                builder.Append(" WITH CUBE");
            }
            else if (query.GroupByWithRollup)
            {
                builder.Append(" WITH ROLLUP");
            }
            Having(builder, query.HavingPhrase);
            this.WhereClause(builder, query.HavingPhrase);
            if (renderOrderBy)
            {
                OrderBy(builder, query.OrderByTerms);
                OrderByTerms(builder, query.OrderByTerms);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Removes a leading WITH keyword and the whitespace around it, case-insensitively, so "
        /// with cte AS (...)" becomes "cte AS (...)".
        /// </summary>
        public override string RenderRawQuery(RawQuery statement)
        {
            return RegexTrimWith.Replace(statement.Statement, string.Empty);
        }

        public string RenderWhereClause(WhereClause whereClause)
        {
            StringBuilder builder = new StringBuilder();
            WhereClause(builder, whereClause);
            return builder.ToString();
        }


        public string RenderCaseClause(CaseClause caseClause)
        {
            StringBuilder builder = new StringBuilder();
            CaseClause(builder, caseClause);
            return builder.ToString();
        }

        public override string RenderRowCount(SelectQuery query)
        {
            // ORDER BY is left out because SQL Server rejects ORDER BY inside a derived table
            // unless TOP is given.
            string sql = RenderSelect(query, false);
            SelectQuery countQuery = new SelectQuery();
            // The result has the form SELECT COUNT(*) AS cnt over the inner query aliased "t", so
            // callers read a single column named cnt.
            SelectColumn count = new SelectColumn("*", null, "cnt", SqlAggregationFunction.Count);
            countQuery.Columns.Add(count);
            countQuery.FromClause.BaseTable = FromTerm.SubQuery(sql, "t");
            var result = RenderSelect(countQuery);
            return result;
        }

        /// <summary>
        /// Follows the same clause order as RenderSelect but without ORDER BY, and the INTO target
        /// is always the given name. It also does not set WhereSql.
        /// </summary>
        public override string RenderCreateTempTable(string tableName, SelectQuery query)
        {
            Validate(query);
            var builder = new StringBuilder();
            With(builder, query.WithClause.WithCollection);
            Select(builder, query.Distinct);
            if (query.Top > -1)
            {
                builder.AppendFormat("TOP {0} ", query.Top);
            }
            SelectColumns(builder, query.Columns);
            IntoClause(builder, null, tableName);
            FromClause(builder, query.FromClause, query.TableSpace);
            Where(builder, query.WherePhrase);
            WhereClause(builder, query.WherePhrase);
            GroupBy(builder, query.GroupByTerms);
            GroupByTerms(builder, query.GroupByTerms);
            if (query.GroupByWithCube)
            {
                builder.Append(" WITH CUBE");
            }
            else if (query.GroupByWithRollup)
            {
                builder.Append(" WITH ROLLUP");
            }
            Having(builder, query.HavingPhrase);
            WhereClause(builder, query.HavingPhrase);
            // The existence check compares TABLE_NAME to the escaped name as a string literal,
            // while the DROP and INTO use the name as given.
            return string.Format("IF  EXISTS (SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = '{0}' AND TABLE_TYPE = 'BASE TABLE') BEGIN DROP TABLE {1} END; {2} ", EscapeLiteral(tableName), tableName, builder.ToString());
        }

        public override string RenderCreateView(string schema, string name, SelectQuery query)
        {
            Validate(query);
            if (string.IsNullOrEmpty(schema))
            {
                // A missing schema falls back to dbo, so ("", "V1") produces CREATE VIEW dbo.V1.
                schema = "dbo";
            }
            // ORDER BY is dropped because SQL Server does not allow it in a view unless TOP is
            // given.
            return "CREATE VIEW " + schema + "." + name + " AS " + RenderSelect(query, false);
        }

        public override string RenderDropExistingView(string schema, string name)
        {
            if (string.IsNullOrEmpty(schema))
            {
                schema = "dbo";
            }
            // Schema and name are escaped as string literals for the lookup and joined as
            // schema.name for DROP VIEW. Without a schema, "V1" gives DROP VIEW dbo.V1.
            return string.Format("IF  EXISTS (SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE  TABLE_NAME = '{1}' AND TABLE_SCHEMA = '{0}' AND TABLE_TYPE = 'VIEW') BEGIN DROP VIEW {2} END", EscapeLiteral(schema), EscapeLiteral(name), schema + "." + name);
        }


        public override string RenderDropTempTable(string name)
        {
            return "DROP TABLE " + name;
        }


        public override string RenderCreateTable(CreateTableQuery query)
        {
            Validate(query);
            var builder = new StringBuilder();
            builder.Append("CREATE TABLE ");
            Identifier(builder, query.TableName);
            builder.AppendLine(" (");
            // Columns are written one per line, separated by Comma.
            TableColumns(builder, query.Columns);

            // The primary key constraint is added only when there are key columns; it follows the
            // last column and is named by Constraint.Name.
            if (query.Constraint.PrimaryKeys.Count > 0)
            {
                Comma(builder);
                builder.AppendLine();
                builder.Append("CONSTRAINT ");
                Identifier(builder, query.Constraint.Name);
                PrimaryKeyConstraint(builder, query.Constraint);
            }
            builder.AppendLine(")");
            return builder.ToString();
        }

        public override string RenderAlterTable(AlterTableQuery query)
        {
            Validate(query);
            var builder = new StringBuilder();
            // A rename goes through sp_rename with both names written as string constants, so the
            // N prefix and collation rules from Constant apply to them.
            if (query.Operation == AlterTableOperation.RenameTable)
            {
                builder.Append("EXEC sp_rename ");
                this.Constant(builder, SqlConstant.String(query.TableName));
                Comma(builder);
                this.Constant(builder, SqlConstant.String(query.NewTableName));
            }
            else
            {
                builder.Append("ALTER TABLE ");
                Identifier(builder, query.TableName);
                switch (query.Operation)
                {
                    case AlterTableOperation.AddColumn:
                        builder.AppendLine(" ADD");
                        TableColumns(builder, query.Columns);
                        break;
                    case AlterTableOperation.DropColumn:
                        builder.Append(" DROP COLUMN ");
                        TableColumnNames(builder, query.Columns);
                        break;
                    case AlterTableOperation.AddConstraint:
                        builder.Append(" ADD CONSTRAINT ");
                        Identifier(builder, query.Constraint.Name);
                        PrimaryKeyConstraint(builder, query.Constraint);
                        break;
                    case AlterTableOperation.DropConstraint:
                        // The builder already holds "ALTER TABLE name", so inserting at position 0
                        // puts the existence guard in front of the whole statement.
                        builder.Insert(0, "IF  EXISTS (SELECT * FROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS WHERE TABLE_NAME = '" + EscapeLiteral(query.TableName) + "' AND CONSTRAINT_NAME = '" + EscapeLiteral(query.Constraint.Name) + "') ");
                        builder.Append(" DROP CONSTRAINT ");
                        Identifier(builder, query.Constraint.Name);
                        break;
                }
            }
            return builder.ToString();
        }

        static string EscapeLiteral(string value)
        {
            // Doubles each single quote so the value can sit inside a '...' literal; O'Brien
            // becomes O''Brien, and null stays null.
            return value == null ? null : value.Replace("'", "''");
        }

        void PrimaryKeyConstraint(StringBuilder builder, TableConstraint constraint)
        {
            builder.Append(" PRIMARY KEY (");
            for (int i = 0; i < constraint.PrimaryKeys.Count; i++)
            {
                if (i != 0)
                {
                    Comma(builder);
                }
                Identifier(builder, constraint.PrimaryKeys[i]);
            }
            builder.AppendLine(")");
        }

        void TableColumnNames(StringBuilder builder, TableColumnCollection columns)
        {
            for (int i = 0; i < columns.Count; i++)
            {
                if (i != 0)
                {
                    Comma(builder);
                }
                Identifier(builder, columns[i].Name);
            }
        }

        /// <summary>
        /// The first column gets no leading separator; each later one is preceded by Comma and a
        /// line break.
        /// </summary>
        void TableColumns(StringBuilder builder, TableColumnCollection columns)
        {
            for (int i = 0; i < columns.Count; i++)
            {
                if (i != 0)
                {
                    Comma(builder);
                    builder.AppendLine();
                }
                TableColumn(builder, columns[i]);
            }
        }

        /// <summary>
        /// Writes one definition as: tab, name, type, optional (length), optional DEFAULT, optional
        /// COLLATE, then NULL or NOT NULL.
        /// </summary>
        void TableColumn(StringBuilder builder, TableColumn col)
        {
            builder.Append('\t');
            Identifier(builder, col.Name);
            builder.Append(' ');
            var mapping = DbTypeMapping.Lookup(col.DataType);
            // An explicit NativeDataType overrides the mapped type name, but the mapping still
            // supplies the SqlDataType used to format the default value.
            string name = string.IsNullOrEmpty(col.NativeDataType) ? mapping.SqlDbTypeName : col.NativeDataType;
            builder.Append(name);
            // -1 means no length suffix; a Length of 50 gives "(50)".
            if (col.Length != -1)
            {
                builder.AppendFormat("({0})", col.Length);
            }
            // A DBNull default is treated like no default, so no DEFAULT clause is written.
            if (col.DefaultValue != null && col.DefaultValue != DBNull.Value)
            {
                builder.Append(" DEFAULT ");
                Constant(builder, new SqlConstant(mapping.SqlDataType, col.DefaultValue.ToString()));
            }
            // COLLATE is added only when a collation is set and the type name contains "char" or
            // "text". For example, nvarchar and ntext get it, while int does not.
            if (!String.IsNullOrEmpty(Collation) && IsTextType(name))
            {
                builder.AppendFormat(" COLLATE {0}", Collation);
            }
            if (!col.IsNullable)
            {
                builder.Append(" NOT");
            }
            builder.Append(" NULL");
        }

        bool IsTextType(string typeName)
        {
            string name = typeName.ToLower();
            // The check is a substring test on the lower-cased name, so any type name containing
            // those letters counts as text.
            return name.Contains("char") || name.Contains("text");
        }

        public override string DefaultStringType
        {
            get
            {
                if (String.IsNullOrEmpty(Collation))
                {
                    return base.DefaultStringType;
                }
                return base.DefaultStringType + " COLLATE " + Collation;
            }
        }

        /// <summary>
        /// selectExpression asks for forms that keep their type as a select column: dates become
        /// cast(... as datetime) and booleans become cast(... as bit).
        /// </summary>
        protected override void Constant(StringBuilder builder, SqlConstant expr, bool selectExpression = false)
        {
            switch (expr.Type)
            {
                case SqlDataType.Number:
                    // Float types go through decimal so the invariant string has no exponent form;
                    // ints are written directly, so 1.5 gives 1.5 and 42 gives 42.
                    if (TypeUtils.IsFloatNumeric(expr.Value.GetType()))
                    {
                        builder.Append(Convert.ToDecimal(expr.Value).ToString(CultureInfo.InvariantCulture));
                    }
                    else
                    {
                        builder.Append(System.Convert.ToString(expr.Value, CultureInfo.InvariantCulture));
                    }
                    break;
                case SqlDataType.String:
                    // By default strings get the N prefix for Unicode. CollateDefault adds COLLATE
                    // database_default, and a null value becomes an empty literal.
                    string formatStr = DisableUnicodePrefix
                        ? (CollateDefault ? "'{0}' COLLATE database_default" : "'{0}'")
                        : (CollateDefault ? "N'{0}' COLLATE database_default" : "N'{0}'");
                    builder.AppendFormat(formatStr, expr.Value == null ? "" : SqlEncode(expr.Value.ToString()));
                    break;
                case SqlDataType.Date:
                    {
                        var v = (DateTime)expr.Value;
                        // A value at exactly midnight is written with DateFormat, so it has no
                        // time part; any other time uses DateTimeFormat.
                        var format = (v.Hour == 0 && v.Minute == 0 && v.Second == 0 && v.Millisecond == 0) ? DateFormat : DateTimeFormat;
                        builder.AppendFormat(selectExpression ? "cast('{0}' as datetime)" : "'{0}'", v.ToString(format, CultureInfo.InvariantCulture));
                    }
                    break;
                case SqlDataType.Boolean:
                    // true becomes 1 and false becomes 0, written as '1' in conditions or cast(1
                    // as bit) in a select.
                    builder.AppendFormat(selectExpression ? "cast({0} as bit)" : "'{0}'", Convert.ToInt32((bool)expr.Value));
                    break;
            }
        }
    }
}
