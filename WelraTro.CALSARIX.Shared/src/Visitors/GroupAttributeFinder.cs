/*
 * Sorts the attributes in a partition's retrieve list by the kind of aggregation that directly
 * encloses them. DoVisit clears the state and walks RetrieveList. VisitAggregation sets three
 * flags from the aggregation, visits its children and then restores the outer flags.
 * VisitAttribute adds the attribute to each set whose flag is on. Results stay in the three sets
 * until the next DoVisit.
 */
using System.Collections.Generic;
using WelraTro.CALSARIX.Shared.Tree;

namespace WelraTro.CALSARIX.Shared.Visitors
{
    public class GroupAttributeFinder : DefaultQueryVisitor
    {
        /// <summary>
        /// The sets use QueryNodeAttribute value equality, so repeated references to the same
        /// dimension, attribute and function are stored once.
        /// </summary>
        private readonly HashSet<QueryNodeAttribute> _foundGroupAllAttributes = new HashSet<QueryNodeAttribute>();
        private readonly HashSet<QueryNodeAttribute> _foundGroupAttributes = new HashSet<QueryNodeAttribute>();
        private readonly HashSet<QueryNodeAttribute> _foundAggregationAttributes = new HashSet<QueryNodeAttribute>();

        /// <summary>
        /// Flags describing the innermost aggregation currently being visited.
        /// </summary>
        private bool _withinGroup;
        private bool _withinGroupAll;
        private bool _withinAggregation;

        public HashSet<QueryNodeAttribute> GroupAllAttributes
        {
            get { return _foundGroupAllAttributes; }
        }

        public HashSet<QueryNodeAttribute> GroupAttributes
        {
            get { return _foundGroupAttributes; }
        }

        public HashSet<QueryNodeAttribute> AggregationAttributes
        {
            get { return _foundAggregationAttributes; }
        }

        public override QueryNode VisitAggregation(QueryNodeAggregation item)
        {
            bool outerGroupAll = _withinGroupAll;
            bool outerGroup = _withinGroup;
            bool outerAggregation = _withinAggregation;
            // Each flag is replaced rather than combined with the outer value. In Group(Sum(a)), a
            // lands only in AggregationAttributes, because the inner Sum turns _withinGroup off.
            _withinGroupAll = item.AllValues;
            _withinGroup = item.Aggregation == AggregationType.Group;
            // Only Sum and Avg count here. Other aggregation kinds leave this flag off.
            _withinAggregation = item.Aggregation == AggregationType.Sum || item.Aggregation == AggregationType.Avg;
            base.VisitAggregation(item);
            // Flags are restored after the children, so a nested aggregation leaves its outer
            // one's flags in place for the rest of it.
            _withinGroupAll = outerGroupAll;
            _withinGroup = outerGroup;
            _withinAggregation = outerAggregation;
            return null;
        }

        /// <summary>
        /// An attribute can go into more than one set. In a Group aggregation with AllValues set,
        /// it goes into both GroupAll and Group.
        /// </summary>
        public override QueryNode VisitAttribute(QueryNodeAttribute item)
        {
            // Attributes outside any aggregation match no flag and are ignored.
            if (_withinGroupAll)
            {
                _foundGroupAllAttributes.Add(item);
            }
            if (_withinGroup)
            {
                _foundGroupAttributes.Add(item);
            }
            if (_withinAggregation)
            {
                _foundAggregationAttributes.Add(item);
            }
            return null;
        }

        public void DoVisit(QueryNodePartition partition)
        {
            // Clears the flags and sets, so a reused finder starts from a clean state.
            _withinGroup = false;
            _withinGroupAll = false;
            _withinAggregation = false;

            _foundGroupAllAttributes.Clear();
            _foundGroupAttributes.Clear();
            _foundAggregationAttributes.Clear();
            partition.RetrieveList.Accept(this);
        }
    }
}
