using System.Diagnostics;

namespace WelraTro.CALSARIX.Shared.Tree
{
    /// <summary>
    /// The QueryNodeKpiBinaryExpression class.
    /// </summary>
    [DebuggerDisplay("{DebuggerDisplay()}")]
    public class QueryNodeKpiBinaryExpression : QueryNodeKpiAdditiveExpression
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="QueryNodeKpiBinaryExpression"/> class.
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <param name="op"></param>
        public QueryNodeKpiBinaryExpression(QueryNode left, QueryNode right, string op)
        {
            // Left, right and operator are stored as given; no check is made that the operator
            // text is valid or that either operand is non-null.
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
        public string Op { get; set; }

        /// <summary>
        /// Gets the right.
        /// </summary>
        public QueryNode Right { get; set; }

        /// <inheritdoc/>
        public override QueryNode Accept(IQueryVisitor visitor)
        {
            // Double dispatch: the visitor picks the handling for a KPI binary node and may return
            // a replacement node.
            return visitor.VisitKpiBinaryExpression(this);
        }
    }
}
