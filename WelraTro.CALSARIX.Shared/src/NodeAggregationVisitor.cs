using WelraTro.CALSARIX.Shared.Tree;
using System.Collections.Generic;

namespace WelraTro.CALSARIX.Shared
{
    public class NodeAggregationVisitor : DefaultQueryVisitor
    {
        private List<QueryNodeAggregation> _nodeAggregations;

        public IEnumerable<QueryNodeAggregation> GetUniqueNodeAttributes(QueryNode node)
        {
            // A null root yields an empty array without touching the list.
            if (node == null)
                return new QueryNodeAggregation[] { };
            // The list is replaced on each call, so results from an earlier call don't carry over.
            _nodeAggregations = new List<QueryNodeAggregation>();
            node.Accept(this);
            return _nodeAggregations;
        }

        /// <summary>
        /// Since base.VisitAggregation is not called, the aggregation's children are not walked, so
        /// aggregations nested inside another one are not collected. No deduplication is done here.
        /// </summary>
        public override QueryNode VisitAggregation(QueryNodeAggregation item)
        {
            _nodeAggregations.Add(item);
            return null;
        }
    }
}
