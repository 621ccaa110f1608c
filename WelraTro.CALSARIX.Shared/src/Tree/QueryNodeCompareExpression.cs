/*
 * Predicate node comparing two operand nodes with the operator text in Op, such as "=" in
 * QueryNode.GetConstant. Accept dispatches to VisitCompareExpression.
 */
using System.Diagnostics;

namespace WelraTro.CALSARIX.Shared.Tree
{
    [DebuggerDisplay("{DebuggerDisplay()}")]
    public class QueryNodeCompareExpression : QueryNodePredicateExpression
    {
        public QueryNodeCompareExpression(QueryNode left, QueryNode right, string op)
        {
            Left = left;
            Right = right;
            Op = op;
        }

        public QueryNode Left { get; set; }

        public string Op { get; set; }

        public QueryNode Right { get; set; }

        public override QueryNode Accept(IQueryVisitor visitor)
        {
            return visitor.VisitCompareExpression(this);
        }
    }
}
