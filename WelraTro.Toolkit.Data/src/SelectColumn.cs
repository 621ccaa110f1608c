/*
 * Represents one SELECT column as an expression plus an optional alias. The name-based
 * constructors chain down to one that builds a field expression and wraps it in an aggregation
 * when a function is given. The expression-based constructors store the given expression as it is.
 */
namespace WelraTro.Toolkit.Data
{
    /// <summary>
    /// Represents SELECT column
    /// </summary>
    public class SelectColumn
    {
        SqlExpression expr;
        string alias;

        public SelectColumn(string columnName) : this(columnName, null) { }
        public SelectColumn(string columnName, FromTerm table) : this(columnName, table, null) { }
        public SelectColumn(string columnName, FromTerm table, string columnAlias) : this(columnName, table, columnAlias, SqlAggregationFunction.None) { }
        /// <summary>
        /// Every name-based constructor ends here; the shorter ones pass a null table, a null alias
        /// and SqlAggregationFunction.None.
        /// </summary>
        public SelectColumn(string columnName, FromTerm table, string columnAlias, SqlAggregationFunction function)
        {
            // With None the column is SqlExpression.Field(columnName, table); with any other
            // function that field becomes the argument of SqlExpression.Aggregation.
            if (function == SqlAggregationFunction.None)
                expr = SqlExpression.Field(columnName, table);
            else
                expr = SqlExpression.Aggregation(function, SqlExpression.Field(columnName, table));
            alias = columnAlias;
        }

        /// <summary>
        /// No alias, so ColumnAlias is null.
        /// </summary>
        public SelectColumn(SqlExpression expr) : this(expr, null) { }

        public SelectColumn(SqlExpression expr, string columnAlias)
        {
            this.expr = expr;
            alias = columnAlias;
        }

        public string ColumnAlias
        {
            get { return alias; }
        }

        /// <summary>
        /// Common value attribute for most expressions.
        /// </summary>
        internal SqlExpression Expression
        {
            get { return expr; }
        }
    }
}
