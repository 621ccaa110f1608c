// Dialect-neutral SQL rendering; a dialect gives the identifier quotes and parameter prefix and overrides what differs.
using System;
using System.Collections.Generic;
using System.Text;
using WelraTro.Toolkit.Data.SqlOM;

namespace WelraTro.Toolkit.Data.Render
{
    /// <summary>
    /// Turns the query object model into SQL text by appending into a StringBuilder. RenderQuery
    /// sends each statement kind to its renderer. Subclasses supply the dialect-specific
    /// statements, constants and null handling. This class writes the shared pieces: FROM and
    /// joins, WHERE trees, GROUP BY, ORDER BY, CASE and expressions. The Where, Having, GroupBy and
    /// OrderBy helpers write only the keyword, so each must be followed by its matching terms
    /// method. Identifiers are quoted with the characters given to the constructor, and parameters
    /// get its prefix.
    /// </summary>
    public abstract class SqlRenderer : ISqlRenderer
    {
        /// <summary>
        /// Indexed by (int)JoinType, so the entries must follow that enum's order.
        /// </summary>
        static readonly string[] JoinKeywords = { " INNER JOIN ", " LEFT OUTER JOIN ", " RIGHT OUTER JOIN ", " FULL OUTER JOIN ", " CROSS JOIN " };
        /// <summary>
        /// Indexed by (int)CompareOperator. The &amp; entry pairs with the " &lt;&gt; 0" that
        /// WhereTerm adds for BitwiseAnd.
        /// </summary>
        static readonly string[] CompareOperators = { " = ", " <> ", " > ", " < ", " <= ", " >= ", " & ", " LIKE " };
        /// <summary>
        /// Indexed by the expression's Operator value, so the entries must follow that enum's
        /// order.
        /// </summary>
        static readonly string[] ArithmeticOperators = { " + ", " - ", " * ", " / ", " & ", " | " };

        readonly char m_identOpen;
        readonly char m_identClose;
        readonly string m_paramPrefix;

        protected SqlRenderer(char identOpen, char identClose, string paramPrefix)
        {
            m_identOpen = identOpen;
            m_identClose = identClose;
            m_paramPrefix = paramPrefix;
        }

        public string DateFormat { get; set; } = "yyyyMMdd";
        protected string DateTimeFormat { get; set; } = "yyyy-MM-ddTHH:mm:ss.fff";
        public bool CollateDefault { get; set; }
        public string WhereSql { get; protected set; }

        /// <summary>
        /// Virtual so a dialect can name its own unbounded string type.
        /// </summary>
        public virtual string DefaultStringType
        {
            get { return "nvarchar(max)"; }
        }

        public abstract void Validate(QueryStatement query);
        public abstract string RenderSelect(SelectQuery query);
        public abstract string RenderRawQuery(RawQuery statement);
        public abstract string RenderRowCount(SelectQuery query);
        public abstract string RenderCreateTempTable(string name, SelectQuery query);
        public abstract string RenderCreateView(string schema, string name, SelectQuery query);
        public abstract string RenderDropExistingView(string schema, string name);
        public abstract string RenderDropTempTable(string name);
        public abstract string RenderCreateTable(CreateTableQuery query);
        public abstract string RenderAlterTable(AlterTableQuery query);
        protected abstract void IfNull(StringBuilder builder, SqlExpression expr);
        protected abstract void Constant(StringBuilder builder, SqlConstant expr, bool selectExpression = false);

        /// <summary>
        /// Any other statement kind fails with InvalidQueryException naming its runtime type.
        /// </summary>
        public string RenderQuery(QueryStatement query)
        {
            switch (query)
            {
                case SelectQuery q: return RenderSelect(q);
                case SqlUnion q: return RenderUnion(q);
                case RawQuery q: return RenderRawQuery(q);
                case UpdateQuery q: return RenderUpdate(q);
                case InsertQuery q: return RenderInsert(q);
                case DeleteQuery q: return RenderDelete(q);
                case CreateTableQuery q: return RenderCreateTable(q);
                case AlterTableQuery q: return RenderAlterTable(q);
                default: throw new InvalidQueryException("Unsupported statement " + query.GetType().Name + ".");
            }
        }

        /// <summary>
        /// Renders a FROM term alone, with no default namespace and with its alias if set.
        /// </summary>
        public string Render(FromTerm table)
        {
            var builder = new StringBuilder();
            FromTerm(builder, table, null);
            return builder.ToString();
        }

        /// <summary>
        /// Passes selectExpression false, so constants take their non-select form.
        /// </summary>
        public string RenderExpression(SqlExpression expr)
        {
            var builder = new StringBuilder();
            Expression(builder, expr, false);
            return builder.ToString();
        }

        /// <summary>
        /// Gives a SET list ([f] = value), or with useAlias a select list (value AS [f]).
        /// </summary>
        public string RenderExpressions(IEnumerable<UpdateTerm> terms, bool useAlias = false)
        {
            var builder = new StringBuilder();
            foreach (var term in terms)
            {
                // With brackets and an @ prefix, field Qty and parameter p give [Qty] = @p, or
                // with useAlias @p AS [Qty]. Terms are comma-separated.
                if (builder.Length > 0) Comma(builder);
                if (!useAlias)
                {
                    Identifier(builder, term.FieldName);
                    builder.Append(" = ");
                }
                Expression(builder, term.Value, useAlias);
                if (useAlias)
                {
                    builder.Append(" AS ");
                    Identifier(builder, term.FieldName);
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Zero-based page; a page past the end of totalRowCount rows shows the last page.
        /// </summary>
        public string RenderPage(int pageIndex, int pageSize, int totalRowCount, SelectQuery query)
        {
            // Clamps a page past the end. With 25 rows, page size 10 and page 7, (25 - 1) / 10
            // gives page 2, rows 20 to 24. With no rows, the requested page is used as is.
            if (totalRowCount > 0 && pageIndex * pageSize >= totalRowCount) pageIndex = (totalRowCount - 1) / pageSize;
            var builder = new StringBuilder(RenderSelect(query));
            // OFFSET/FETCH needs an ORDER BY, so an unordered query gets the no-op ORDER BY
            // (SELECT NULL).
            if (query.OrderByTerms.Count == 0) builder.Append(" ORDER BY (SELECT NULL)");
            builder.AppendFormat(" OFFSET {0} ROWS FETCH NEXT {1} ROWS ONLY", pageIndex * pageSize, pageSize);
            return builder.ToString();
        }

        public string RenderUpdate(UpdateQuery query)
        {
            // The dialect's Validate runs before any text is built.
            Validate(query);
            var builder = new StringBuilder("UPDATE ");
            TableName(builder, query.Table, null);
            builder.Append(" SET ").Append(RenderExpressions(query.Terms));
            // Where writes the keyword only for a non-empty clause and WhereClause writes the
            // conditions. An empty clause leaves the statement without a WHERE.
            Where(builder, query.WhereClause);
            WhereClause(builder, query.WhereClause);
            return builder.ToString();
        }

        /// <summary>
        /// The terms name the columns; values come from the terms or from the select. An output
        /// expression is selected after the insert, into the output parameter when one is named.
        /// </summary>
        public string RenderInsert(InsertQuery query)
        {
            Validate(query);
            var builder = new StringBuilder("INSERT INTO ");
            TableName(builder, query.Table, null);
            builder.Append(" (");
            for (int i = 0; i < query.Terms.Count; i++)
            {
                if (i > 0) Comma(builder);
                Identifier(builder, query.Terms[i].FieldName);
            }
            builder.Append(") ");
            // With a source select, the terms only name the columns and their values are not
            // written. The method returns here, before any output expression.
            if (query.SelectFromQuery != null)
                return builder.Append(RenderSelect(query.SelectFromQuery)).ToString();
            builder.Append("VALUES (");
            for (int i = 0; i < query.Terms.Count; i++)
            {
                if (i > 0) Comma(builder);
                Expression(builder, query.Terms[i].Value, false);
            }
            builder.Append(")");
            if (query.OutputExpression != null)
                builder.Append("; SELECT ").Append(query.OutputParameter == null ? "" : m_paramPrefix + query.OutputParameter + " = ").Append(query.OutputExpression);
            return builder.ToString();
        }

        public string RenderDelete(DeleteQuery query)
        {
            Validate(query);
            var builder = new StringBuilder("DELETE FROM ");
            TableName(builder, query.Table, null);
            Where(builder, query.WhereClause);
            WhereClause(builder, query.WhereClause);
            return builder.ToString();
        }

        /// <summary>
        /// Each part after the first is joined by its own modifier: UNION, UNION ALL or EXCEPT.
        /// </summary>
        public string RenderUnion(SqlUnion union)
        {
            var builder = new StringBuilder();
            foreach (SqlUnionItem item in union.Items)
            {
                // The first item gets no connector. Each later item uses its own modifier, so one
                // union can mix UNION, UNION ALL and EXCEPT.
                if (builder.Length > 0) builder.Append(item.RepeatingAction == DistinctModifier.All ? " UNION ALL " : item.RepeatingAction == DistinctModifier.Except ? " EXCEPT " : " UNION ");
                builder.Append(RenderSelect(item.Query));
            }
            return builder.ToString();
        }

        protected void With(StringBuilder builder, WithCollection withs)
        {
            // Gives WITH [a] AS (...), [b] AS (...) and a trailing space before the statement.
            // Each CTE may be any statement kind RenderQuery accepts.
            for (int i = 0; i < withs.Count; i++)
            {
                builder.Append(i == 0 ? "WITH " : ", ");
                Identifier(builder, withs[i].Name);
                builder.Append(" AS (").Append(RenderQuery(withs[i].Query)).Append(")");
            }
            if (withs.Count > 0) builder.Append(" ");
        }

        protected void Select(StringBuilder builder, bool distinct)
        {
            builder.Append(distinct ? "SELECT DISTINCT " : "SELECT ");
        }

        protected void SelectColumns(StringBuilder builder, SelectColumnCollection columns)
        {
            for (int i = 0; i < columns.Count; i++)
            {
                if (i > 0) Comma(builder);
                Expression(builder, columns[i].Expression, true);
                if (columns[i].ColumnAlias == null) continue;
                builder.Append(" AS ");
                Identifier(builder, columns[i].ColumnAlias);
            }
        }

        protected void IntoClause(StringBuilder builder, string tableSpace, string table)
        {
            builder.Append(" INTO ");
            // The table space and table are appended unquoted, unlike in TableName.
            if (!string.IsNullOrEmpty(tableSpace)) builder.Append(tableSpace).Append('.');
            builder.Append(table);
        }

        protected void FromClause(StringBuilder builder, FromClause from, string tableSpace)
        {
            // Without a base table, neither FROM nor any join is written.
            if (from.BaseTable == null) return;
            builder.Append(" FROM ");
            FromTerm(builder, from.BaseTable, tableSpace);
            foreach (Join join in from.Joins)
            {
                builder.Append(JoinKeywords[(int)join.Type]);
                FromTerm(builder, join.RightTable, tableSpace);
                // Cross joins take no ON, so their conditions are not written.
                if (join.Type == JoinType.Cross) continue;
                builder.Append(" ON ");
                for (int i = 0; i < join.Conditions.Length; i++)
                {
                    var c = join.Conditions[i];
                    // An explicit expression wins. Otherwise the field is qualified by the join's
                    // own table, through its alias when it has one.
                    var left = c.LeftExpression ?? SqlExpression.Field(c.LeftField, join.LeftTable);
                    var right = c.RightExpression ?? SqlExpression.Field(c.RightField, join.RightTable);
                    // AllowNull also makes two NULLs match: (L = R OR L IS NULL AND R IS NULL).
                    // The parentheses keep that pair together when several conditions are ANDed.
                    builder.Append(i > 0 ? " AND " : "").Append(c.AllowNull ? "(" : "");
                    Expression(builder, left, false);
                    builder.Append(" = ");
                    Expression(builder, right, false);
                    if (!c.AllowNull) continue;
                    builder.Append(" OR ");
                    Expression(builder, left, false);
                    builder.Append(" IS NULL AND ");
                    Expression(builder, right, false);
                    builder.Append(" IS NULL)");
                }
            }
        }

        /// <summary>
        /// Text subqueries are inserted as given and object subqueries go through RenderSelect. The
        /// alias is quoted after a space.
        /// </summary>
        void FromTerm(StringBuilder builder, FromTerm table, string tableSpace)
        {
            if (table.Type == FromTermType.Table) TableName(builder, table, tableSpace);
            else builder.Append('(').Append(table.Type == FromTermType.SubQuery ? table.Name : RenderSelect(table.Query)).Append(')');
            if (table.Alias == null) return;
            builder.Append(' ');
            Identifier(builder, table.Alias);
        }

        void TableName(StringBuilder builder, FromTerm table, string tableSpace)
        {
            // The term's own namespace wins over the tableSpace default. Each dot-separated part
            // is quoted, and an empty part keeps only its dot: Parse("db..Orders") renders as
            // [db]..[Orders].
            var ns = table.Namespace ?? tableSpace;
            if (!string.IsNullOrEmpty(ns))
            {
                foreach (var part in ns.Split('.'))
                {
                    if (part.Length > 0) Identifier(builder, part);
                    builder.Append('.');
                }
            }
            Identifier(builder, table.Name);
        }

        protected void Where(StringBuilder builder, WhereClause clause)
        {
            if (!clause.IsEmpty) builder.Append(" WHERE ");
        }

        protected void Having(StringBuilder builder, WhereClause clause)
        {
            if (!clause.IsEmpty) builder.Append(" HAVING ");
        }

        /// <summary>
        /// Terms first, then non-empty sub-clauses in parentheses, joined by the relationship.
        /// </summary>
        protected void WhereClause(StringBuilder builder, WhereClause clause)
        {
            var separator = clause.Relationship == WhereClauseRelationship.And ? " AND " : " OR ";
            // Separators depend on growth past the start length, so text already in the builder
            // does not count as an earlier term.
            var start = builder.Length;
            foreach (WhereTerm term in clause.Terms)
            {
                if (builder.Length > start) builder.Append(separator);
                WhereTerm(builder, term);
            }
            foreach (WhereClause sub in clause.SubClauses)
            {
                // Empty sub-clauses add neither parentheses nor a separator. Terms a and b with an
                // OR sub-clause of c and d, under And, give a AND b AND (c OR d).
                if (sub.IsEmpty) continue;
                if (builder.Length > start) builder.Append(separator);
                builder.Append('(');
                WhereClause(builder, sub);
                builder.Append(')');
            }
        }

        void WhereTerm(StringBuilder builder, WhereTerm term)
        {
            // Expr1 may be null, as in the EXISTS forms, which write only the keyword and
            // subquery.
            if (term.Expr1 != null) Expression(builder, term.Expr1, false);
            switch (term.Type)
            {
                case WhereTermType.Compare:
                    builder.Append(CompareOperators[(int)term.Op]);
                    Expression(builder, term.Expr2, false);
                    // BitwiseAnd is written a & b <> 0, which turns the bitwise result into a
                    // condition.
                    if (term.Op == CompareOperator.BitwiseAnd) builder.Append(" <> 0");
                    break;
                case WhereTermType.Between:
                    builder.Append(" BETWEEN ");
                    Expression(builder, term.Expr2, false);
                    builder.Append(" AND ");
                    Expression(builder, term.Expr3, false);
                    break;
                case WhereTermType.In:
                case WhereTermType.NotIn:
                    builder.Append(term.Type == WhereTermType.In ? " IN (" : " NOT IN (");
                    for (int i = 0; i < term.Values.Count; i++)
                    {
                        if (i > 0) Comma(builder);
                        Expression(builder, term.Values[i], false);
                    }
                    builder.Append(')');
                    break;
                case WhereTermType.InSubQuery:
                case WhereTermType.NotInSubQuery:
                    // The subquery text is inserted as given, not rendered.
                    builder.Append(term.Type == WhereTermType.InSubQuery ? " IN (" : " NOT IN (").Append(term.SubQuery).Append(')');
                    break;
                case WhereTermType.IsNull:
                case WhereTermType.IsNotNull:
                    builder.Append(term.Type == WhereTermType.IsNull ? " IS NULL" : " IS NOT NULL");
                    break;
                default:
                    // Every remaining type lands here: Exists writes EXISTS, and any other type
                    // writes NOT EXISTS.
                    builder.Append(term.Type == WhereTermType.Exists ? "EXISTS (" : "NOT EXISTS (").Append(term.SubQuery).Append(')');
                    break;
            }
        }

        protected void GroupBy(StringBuilder builder, GroupByTermCollection terms)
        {
            if (terms.Count > 0) builder.Append(" GROUP BY ");
        }

        protected void GroupByTerms(StringBuilder builder, GroupByTermCollection terms)
        {
            for (int i = 0; i < terms.Count; i++)
            {
                if (i > 0) Comma(builder);
                // An explicit expression wins over the table-qualified field.
                Expression(builder, terms[i].Expression ?? SqlExpression.Field(terms[i].Field, terms[i].Table), false);
            }
        }

        protected void OrderBy(StringBuilder builder, OrderByTermCollection terms)
        {
            if (terms.Count > 0) builder.Append(" ORDER BY ");
        }

        protected void OrderByTerms(StringBuilder builder, OrderByTermCollection terms)
        {
            for (int i = 0; i < terms.Count; i++)
            {
                if (i > 0) Comma(builder);
                // Order terms are always fields, qualified when the term has a table, with an
                // explicit ASC or DESC.
                Expression(builder, SqlExpression.Field(terms[i].Field, terms[i].Table), false);
                builder.Append(terms[i].Direction == OrderByDirection.Descending ? " DESC" : " ASC");
            }
        }

        protected void CaseClause(StringBuilder builder, CaseClause clause)
        {
            builder.Append("CASE");
            foreach (CaseTerm term in clause.Terms)
            {
                builder.Append(" WHEN ");
                // Each WHEN condition is a full where clause, so it can nest AND and OR groups.
                WhereClause(builder, term.Condition);
                builder.Append(" THEN ");
                Expression(builder, term.Value, false);
            }
            if (clause.ElseValue != null)
            {
                builder.Append(" ELSE ");
                Expression(builder, clause.ElseValue, false);
            }
            builder.Append(" END");
        }

        /// <summary>
        /// A closing quote inside the name is doubled.
        /// </summary>
        protected void Identifier(StringBuilder builder, string name)
        {
            // With brackets, the name a]b becomes [a]]b]. Only the closing character is escaped.
            builder.Append(m_identOpen).Append(name.Replace(m_identClose.ToString(), new string(m_identClose, 2))).Append(m_identClose);
        }

        protected void Comma(StringBuilder builder)
        {
            builder.Append(", ");
        }

        protected string SqlEncode(string value)
        {
            // Doubles single quotes for use inside a string literal. The caller adds the
            // surrounding quotes.
            return value.Replace("'", "''");
        }

        protected void Expression(StringBuilder builder, SqlExpression expr, bool selectExpression)
        {
            switch (expr.Type)
            {
                case SqlExpressionType.Field:
                    if (expr.Table != null)
                    {
                        Identifier(builder, expr.Table.RefName);
                        builder.Append('.');
                    }
                    // * stays unquoted, so t.* still selects all columns.
                    if (expr.Value == "*") builder.Append('*');
                    else Identifier(builder, expr.Value);
                    break;
                case SqlExpressionType.Constant:
                    // selectExpression reaches only constants and function arguments. Operators,
                    // aggregates and CASE render their parts with it false.
                    Constant(builder, expr.ConstantValue, selectExpression);
                    break;
                case SqlExpressionType.Parameter:
                    builder.Append(m_paramPrefix).Append(expr.Value);
                    break;
                case SqlExpressionType.Raw:
                    builder.Append(expr.Value);
                    break;
                case SqlExpressionType.Null:
                    builder.Append("NULL");
                    break;
                case SqlExpressionType.SubQueryText:
                case SqlExpressionType.SubQueryObject:
                    builder.Append('(').Append(expr.Query == null ? expr.Value : RenderSelect(expr.Query)).Append(')');
                    break;
                case SqlExpressionType.Case:
                    CaseClause(builder, expr.CaseClause);
                    break;
                case SqlExpressionType.IfNull:
                    IfNull(builder, expr);
                    break;
                case SqlExpressionType.Aggregation:
                    // Distinct renders COUNT(DISTINCT x). Other functions use their upper-cased
                    // enum name, so a member named Sum gives SUM(x).
                    builder.Append(expr.AggFunction == SqlAggregationFunction.Distinct ? "COUNT(DISTINCT " : expr.AggFunction.ToString().ToUpperInvariant() + "(");
                    Expression(builder, expr.SubExpr1, false);
                    builder.Append(')');
                    break;
                case SqlExpressionType.BinaryOp:
                    // Binary operations are always wrapped in parentheses, so nesting keeps its
                    // grouping whatever the operator precedence.
                    builder.Append('(');
                    Expression(builder, expr.SubExpr1, false);
                    builder.Append(ArithmeticOperators[(int)expr.Operator]);
                    Expression(builder, expr.SubExpr2, false);
                    builder.Append(')');
                    break;
                case SqlExpressionType.NullIf:
                case SqlExpressionType.FunctionCall:
                    // Without Args, both NullIf and a function call use the two sub-expressions. A
                    // function takes its name from Value.
                    var args = expr.Args ?? new[] { expr.SubExpr1, expr.SubExpr2 };
                    builder.Append(expr.Type == SqlExpressionType.NullIf ? "NULLIF" : expr.Value).Append('(');
                    for (int i = 0; i < args.Length; i++)
                    {
                        if (i > 0) Comma(builder);
                        Expression(builder, args[i], selectExpression);
                    }
                    builder.Append(')');
                    break;
                default:
                    // Any other expression type throws NotSupportedException carrying the type
                    // name.
                    throw new NotSupportedException(expr.Type.ToString());
            }
        }
    }
}
