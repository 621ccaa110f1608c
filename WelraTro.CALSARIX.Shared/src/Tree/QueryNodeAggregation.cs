/*
 * Node for an aggregation, such as Sum or Group, over an inner expression. It optionally carries
 * an all-values flag and an ordering. Its four constructors differ only in which of these they
 * set. Aggregation, AllValues and OrderBy can only be set there, while InnerExpression and Id stay
 * writable afterwards. Accept dispatches to the visitor's VisitAggregation.
 */
using System.Diagnostics;

namespace WelraTro.CALSARIX.Shared.Tree
{
    [DebuggerDisplay("{Aggregation}({InnerExpression}) {AllValues}")]
    public class QueryNodeAggregation : QueryNode, IIdNode
    {
        /// <summary>
        /// Leaves AllValues false and OrderBy at its default value.
        /// </summary>
        public QueryNodeAggregation(AggregationType aggregation, QueryNode innerExpression)
        {
            Aggregation = aggregation;
            InnerExpression = innerExpression;
        }

        /// <summary>
        /// Leaves OrderBy at its default value.
        /// </summary>
        public QueryNodeAggregation(AggregationType aggregation, QueryNode innerExpression, bool allValues)
        {
            Aggregation = aggregation;
            InnerExpression = innerExpression;
            AllValues = allValues;
        }

        /// <summary>
        /// Leaves AllValues false.
        /// </summary>
        public QueryNodeAggregation(AggregationType aggregation, QueryNode innerExpression, OrderByType order)
        {
            Aggregation = aggregation;
            InnerExpression = innerExpression;
            OrderBy = order;
        }

        public QueryNodeAggregation(AggregationType aggregation, QueryNode innerExpression, OrderByType order, bool allValues)
        {
            Aggregation = aggregation;
            InnerExpression = innerExpression;
            OrderBy = order;
            AllValues = allValues;
        }

        public string Id { get; set; }

        public AggregationType Aggregation { get; }

        /// <summary>
        /// GroupAttributeFinder uses this flag to collect attributes into its GroupAllAttributes
        /// set.
        /// </summary>
        public bool AllValues { get; }

        /// <summary>
        /// Settable so that tree rewrites can swap the operand without rebuilding the aggregation.
        /// </summary>
        public QueryNode InnerExpression { get; set; }

        public OrderByType OrderBy { get; }

        public override QueryNode Accept(IQueryVisitor visitor)
        {
            return visitor.VisitAggregation(this);
        }
    }
}
