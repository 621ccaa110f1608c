/*
 * Predicate node testing whether an expression is true, with Not for the negated form, which
 * defaults to false. Accept dispatches to VisitIsTrueExpression.
 */
using System.Diagnostics;

namespace WelraTro.CALSARIX.Shared.Tree
{
    [DebuggerDisplay("{DebuggerDisplay()}")]
    public class QueryNodeIsTrueExpression : QueryNodePredicateExpression
    {
        public QueryNodeIsTrueExpression(QueryNode expr, bool not = false)
        {
            InnerExpression = expr;
            Not = not;
        }

        public QueryNode InnerExpression { get; set; }

        public bool Not { get; set; }

        public override QueryNode Accept(IQueryVisitor visitor)
        {
            return visitor.VisitIsTrueExpression(this);
        }
    }
}
