/*
 * Predicate node testing an expression against a range node, with Not for the negated form. Accept
 * dispatches to VisitInRangeExpression.
 */
using System.Diagnostics;

namespace WelraTro.CALSARIX.Shared.Tree
{
    [DebuggerDisplay("{DebuggerDisplay()}")]
    public class QueryNodeInRangeExpression : QueryNodePredicateExpression
    {
        public QueryNodeInRangeExpression(QueryNode expression, QueryNodeRangeExpression range, bool not)
        {
            Expression = expression;
            Range = range;
            Not = not;
        }

        public QueryNode Expression { get; set; }

        public bool Not { get; set; }

        public QueryNodeRangeExpression Range { get; set; }

        public override QueryNode Accept(IQueryVisitor visitor)
        {
            return visitor.VisitInRangeExpression(this);
        }
    }
}
