namespace WelraTro.CALSARIX.Shared.Tree
{
    /// <summary>
    /// The right side must be a leaf, so string comparisons are always against a constant, never
    /// another expression.
    /// </summary>
    public class QueryNodeStringCompareExpression : QueryNodePredicateExpression
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="QueryNodeStringCompareExpression"/> class.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <param name="op">The op.</param>
        public QueryNodeStringCompareExpression(QueryNode left, QueryNodeLeaf right, StringCompareOperator op)
        {
            // The left side can be any node, while the operator is a fixed enum value.
            Left = left;
            Right = right;
            Op = op;
        }

        /// <summary>
        /// Gets the left.
        /// </summary>
        public QueryNode Left { get; set; }

        /// <summary>
        /// Gets the op.
        /// </summary>
        public StringCompareOperator Op { get; set; }

        /// <summary>
        /// Gets the right.
        /// </summary>
        public QueryNodeLeaf Right { get; set; }

        /// <inheritdoc/>
        public override QueryNode Accept(IQueryVisitor visitor)
        {
            // Dispatches to the visitor's string compare handler.
            return visitor.VisitStringCompare(this);
        }
    }
}
