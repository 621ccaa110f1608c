/*
 * Holds only an aggregation kind. Its Accept throws NotImplementedException, so this node cannot
 * be placed anywhere a visitor walks.
 */
using System;

namespace WelraTro.CALSARIX.Shared.Tree
{
    public class QueryNodeAggregationType : QueryNode
    {
        public QueryNodeAggregationType(AggregationType aggregation)
        {
            Aggregation = aggregation;
        }

        public AggregationType Aggregation { get; set; }

        public override QueryNode Accept(IQueryVisitor visitor)
        {
            throw new NotImplementedException("Accept cannot be called on QueryNodeAggregationType.");
        }
    }
}
