/*
 * Value-producing node that applies the operator text in Op to two operand nodes. It derives from
 * QueryNodeAdditiveExpression, so it sits alongside attributes as an operand. Accept dispatches to
 * VisitBinaryExpression.
 */
using System.Diagnostics;

namespace WelraTro.CALSARIX.Shared.Tree
{
    [DebuggerDisplay("{DebuggerDisplay()}")]
    public class QueryNodeBinaryExpression : QueryNodeAdditiveExpression
    {
        public QueryNodeBinaryExpression(QueryNode left, QueryNode right, string op)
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
            return visitor.VisitBinaryExpression(this);
        }
    }
}
