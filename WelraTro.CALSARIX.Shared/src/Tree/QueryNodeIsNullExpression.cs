/*
 * Predicate node testing an expression for null, with Not for the IS NOT NULL form. Accept
 * dispatches to VisitIsNullExpression.
 */
using System.Diagnostics;

namespace WelraTro.CALSARIX.Shared.Tree
{
    [DebuggerDisplay("{DebuggerDisplay()}")]
    public class QueryNodeIsNullExpression : QueryNodePredicateExpression
    {
        public QueryNodeIsNullExpression(QueryNode expr, bool notNull)
        {
            InnerExpression = expr;
            // The notNull constructor argument becomes Not.
            Not = notNull;
        }

        public QueryNode InnerExpression { get; set; }

        public bool Not { get; set; }

        public override QueryNode Accept(IQueryVisitor visitor)
        {
            return visitor.VisitIsNullExpression(this);
        }
    }
}
