/*
 * One when-then arm: a predicate paired with a result node, both replaceable after construction,
 * and dispatched to the visitor's when-then method.
 */
namespace WelraTro.CALSARIX.Shared.Tree
{
    [System.Diagnostics.DebuggerDisplay("{DebuggerDisplay()}")]
    public class QueryNodeWhenThenExpression : QueryNode
    {
        public QueryNodeWhenThenExpression(QueryNodePredicateExpression when, QueryNode then)
        {
            When = when;
            Then = then;
        }

        public QueryNode Then { get; set; }

        public QueryNodePredicateExpression When { get; set; }

        public override QueryNode Accept(IQueryVisitor visitor) => visitor.VisitWhenThenExpression(this);
    }
}
