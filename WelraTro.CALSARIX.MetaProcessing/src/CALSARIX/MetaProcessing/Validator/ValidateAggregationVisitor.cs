/*
 * Sorts each attribute node reached in a subtree into one of two lists, depending on whether it
 * was reached beneath an aggregation node. VisitAggregation raises a flag around the base
 * traversal of the aggregation, and VisitAttribute reads that flag to choose the list.
 */
using WelraTro.CALSARIX.Shared;
using WelraTro.CALSARIX.Shared.Tree;
using System.Collections.Generic;

namespace WelraTro.CALSARIX.MetaProcessing.Validator
{
    internal class ValidateAggregationVisitor : DefaultQueryVisitor
    {
        private bool _isWithinAggregationState = false;

        public List<QueryNodeAttribute> AggregatedNodes { get; set; }

        public List<QueryNodeAttribute> NonAggregatedNodes { get; set; }

        public ValidateAggregationVisitor()
        {
            this.AggregatedNodes = new List<QueryNodeAttribute>();
            this.NonAggregatedNodes = new List<QueryNodeAttribute>();
        }

        public override QueryNode VisitAggregation(QueryNodeAggregation item)
        {
            _isWithinAggregationState = true;
            base.VisitAggregation(item);
            _isWithinAggregationState = false;
            return null;
        }

        public override QueryNode VisitAttribute(QueryNodeAttribute item)
        {
            // Base is not called here, so nodes beneath an attribute are not visited.
            if (_isWithinAggregationState)
            {
                this.AggregatedNodes.Add(item);
            }
            else
            {
                this.NonAggregatedNodes.Add(item);
            }
            return null;
        }


    }
}
