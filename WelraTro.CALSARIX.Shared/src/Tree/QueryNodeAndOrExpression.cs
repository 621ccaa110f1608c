/*
 * Predicate node that joins two predicates with the operator text held in Op. IsInvalid starts
 * false in the constructor and can be set later. Accept dispatches to VisitAndOrExpression.
 */
using System.Diagnostics;

namespace WelraTro.CALSARIX.Shared.Tree
{
    [DebuggerDisplay("{DebuggerDisplay()}")]
    public class QueryNodeAndOrExpression : QueryNodePredicateExpression
    {
        public QueryNodeAndOrExpression(QueryNodePredicateExpression left, QueryNodePredicateExpression right, string op)
        {
            Left = left;
            Right = right;
            Op = op;
            IsInvalid = false;
        }

        public QueryNodePredicateExpression Left { get; set; }

        /// <summary>
        /// Kept as free text. Nothing here limits it to AND or OR.
        /// </summary>
        public string Op { get; set; }

        public QueryNodePredicateExpression Right { get; set; }

        public bool IsInvalid { get; set; }

        public override QueryNode Accept(IQueryVisitor visitor)
        {
            return visitor.VisitAndOrExpression(this);
        }
    }
}
