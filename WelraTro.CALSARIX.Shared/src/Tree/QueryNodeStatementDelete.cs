namespace WelraTro.CALSARIX.Shared.Tree
{
    /// <summary>
    /// The QueryNodeStatementDelete class.
    /// </summary>
    public class QueryNodeStatementDelete : QueryNodeStatement
    {
        #region Interface

        /// <summary>
        /// Gets the available condition.
        /// </summary>
        public QueryNodePredicateExpression ConditionPart { get; set; }

        /// <summary>
        /// Gets or sets the table.
        /// </summary>
        public QueryNodeObjectQualified Table { get; set; }

        #endregion Interface

        #region Initialization

        /// <summary>
        /// Initializes a new instance of the <see cref="QueryNodeStatementDelete"/> class.
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="cond">The condition.</param>
        public QueryNodeStatementDelete(QueryNodeObjectQualified table = null, QueryNodePredicateExpression cond = null)
        {
            // A null condition leaves the delete with no condition part.
            Table = table;
            ConditionPart = cond;
        }

        #endregion Initialization

        #region IQueryNode.

        /// <inheritdoc/>
        public override QueryNode Accept(IQueryVisitor visitor)
        {
            // Dispatches to the visitor's delete handler.
            return visitor.VisitStatementDelete(this);
        }

        #endregion IQueryNode.
    }
}
