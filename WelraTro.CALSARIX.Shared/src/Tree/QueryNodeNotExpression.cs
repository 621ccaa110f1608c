using System.Diagnostics;

namespace WelraTro.CALSARIX.Shared.Tree
{
    /// <summary>
    /// The QueryNodeNotExpression class.
    /// </summary>
    [DebuggerDisplay("{DebuggerDisplay()}")]
    public class QueryNodeNotExpression : QueryNodePredicateExpression
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="QueryNodeNotExpression"/> class.
        /// </summary>
        /// <param name="expr">The inner expression.</param>
        /// <param name="not">if set to <c>true</c> [not].</param>
        public QueryNodeNotExpression(QueryNodePredicateExpression expr, bool not)
        {
            // The inner predicate is wrapped whether or not negation applies.
            InnerExpression = expr;
            // When false this node only passes its inner predicate through unchanged.
            Not = not;
        }

        /// <summary>
        /// Gets the inner expression.
        /// </summary>
        public QueryNodePredicateExpression InnerExpression { get; set; }

        /// <summary>
        /// Gets a value indicating whether the NOT logic should be applied.
        /// </summary>
        /// <value>
        /// <c>true</c> if not; otherwise, <c>false</c>.
        /// </value>
        public bool Not { get; set; }

        /// <inheritdoc/>
        public override QueryNode Accept(IQueryVisitor visitor)
        {
            // Dispatches to the visitor's NOT handler.
            return visitor.VisitNotExpression(this);
        }
    }
}
