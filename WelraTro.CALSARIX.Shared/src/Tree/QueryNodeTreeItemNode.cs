/*
 * One node of a tree item: its texts keyed by TreeNodeProperty, a sign-reversal flag and a
 * predicate condition, all settable, dispatched to the visitor's tree-item-node method.
 */
using System.Collections.Generic;

namespace WelraTro.CALSARIX.Shared.Tree
{
    public class QueryNodeTreeItemNode : QueryNode
    {
        public Dictionary<TreeNodeProperty, string> PropertyText { get; set; }

        public bool ReverseSign { get; set; }

        public QueryNodePredicateExpression Condition { get; set; }

        public override QueryNode Accept(IQueryVisitor visitor) => visitor.VisitTreeItemNode(this);
    }
}
