using System.Diagnostics;

namespace WelraTro.CALSARIX.Shared.Tree
{
    /// <summary>
    /// The QueryNodeKpiUnaryExpression class.
    /// </summary>
    [DebuggerDisplay("{DebuggerDisplay()}")]
    public class QueryNodeKpiUnaryExpression : QueryNodeAdditiveExpression
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="QueryNodeKpiUnaryExpression"/> class.
        /// </summary>
        /// <param name="expr">The expr.</param>
        /// <param name="op">The op.</param>
        public QueryNodeKpiUnaryExpression(QueryNode expr, string op)
        {
            // Unlike the binary KPI node this derives from the general additive expression base,
            // so visitors see it under that hierarchy.
            InnerExpression = expr;
            Operator = op;
        }

        /// <summary>
        /// Gets the inner expression.
        /// </summary>
        /// <value>
        /// The inner expression.
        /// </value>
        public QueryNode InnerExpression { get; set; }

        /// <summary>
        /// Gets the operator.
        /// </summary>
        /// <value>
        /// The operator.
        /// </value>
        public string Operator { get; set; }

        /// <inheritdoc/>
        public override QueryNode Accept(IQueryVisitor visitor)
        {
            // Dispatches to the visitor's KPI unary handler.
            return visitor.VisitKpiUnaryExpression(this);
        }
    }
}
