/*
 * Predicate node testing whether an expression lies between a lower and an upper bound, with Not
 * for the negated form. Every constructor argument is optional, so a node can be built empty and
 * filled through the setters. Accept dispatches to VisitBetweenExpression.
 */
using System.Diagnostics;

namespace WelraTro.CALSARIX.Shared.Tree
{
    [DebuggerDisplay("{DebuggerDisplay()}")]
    public class QueryNodeBetweenExpression : QueryNodePredicateExpression
    {
        public QueryNodeBetweenExpression(QueryNode expr = null, QueryNode lower = null, QueryNode upper = null, bool not = false)
        {
            InnerExpression = expr;
            Lower = lower;
            Upper = upper;
            Not = not;
        }

        public QueryNode InnerExpression { get; set; }

        public QueryNode Lower { get; set; }

        public bool Not { get; set; }

        public QueryNode Upper { get; set; }

        public override QueryNode Accept(IQueryVisitor visitor)
        {
            return visitor.VisitBetweenExpression(this);
        }
    }
}
