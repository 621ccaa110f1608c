/*
 * A node that applies a sign operator to one inner node. It counts as an additive expression, so
 * QueryTree classifies it as arithmetic when it sits at the root.
 */
namespace WelraTro.CALSARIX.Shared.Tree
{
    [System.Diagnostics.DebuggerDisplay("{DebuggerDisplay()}")]
    public class QueryNodeUnaryExpression : QueryNodeAdditiveExpression
    {
        public const string Minus = "-";
        public const string Plus = "+";

        /// <summary>
        /// The operator defaults to Plus, but any string is stored as given.
        /// </summary>
        public QueryNodeUnaryExpression(QueryNode expr, string op = Plus)
        {
            InnerExpression = expr;
            Operator = op;
        }

        public QueryNode InnerExpression { get; set; }

        public string Operator { get; set; }

        public override QueryNode Accept(IQueryVisitor visitor) => visitor.VisitUnaryExpression(this);
    }
}
