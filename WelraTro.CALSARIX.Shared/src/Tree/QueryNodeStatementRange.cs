namespace WelraTro.CALSARIX.Shared.Tree
{
    /// <summary>
    /// The QueryNodeStatementRange class.
    /// </summary>
    public class QueryNodeStatementRange : QueryNodeStatement
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="QueryNodeStatementRange"/> class.
        /// </summary>
        /// <param name="range">The range.</param>
        public QueryNodeStatementRange(QueryNodeRangeExpression range)
        {
            // The range expression is stored as given and may be null.
            RangeExpression = range;
        }

        /// <summary>
        /// Gets the range expression.
        /// </summary>
        public QueryNodeRangeExpression RangeExpression { get; set; }

        /// <inheritdoc/>
        public override QueryNode Accept(IQueryVisitor visitor)
        {
            // Dispatches to the visitor's range statement handler.
            return visitor.VisitStatementRange(this);
        }
    }
}
