namespace WelraTro.CALSARIX.Shared.Tree
{
    /// <summary>
    /// The QueryNodeRangeElement class.
    /// </summary>
    public class QueryNodeRangeElement : QueryNode
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="QueryNodeRangeElement"/> class.
        /// </summary>
        /// <param name="value1">The value1.</param>
        /// <param name="value2">The value2.</param>
        public QueryNodeRangeElement(QueryNode value1, QueryNode value2 = null)
        {
            // The second value is optional, so an element can hold a single value or a pair.
            Value1 = value1;
            Value2 = value2;
        }

        /// <summary>
        /// Gets the value1.
        /// </summary>
        /// <value>
        /// The value1.
        /// </value>
        public QueryNode Value1 { get; set; }

        /// <summary>
        /// Gets the value2.
        /// </summary>
        /// <value>
        /// The value2.
        /// </value>
        public QueryNode Value2 { get; set; }

        /// <inheritdoc/>
        public override QueryNode Accept(IQueryVisitor visitor)
        {
            // Dispatches to the visitor's range element handler.
            return visitor.VisitRangeElementExpression(this);
        }
    }
}
