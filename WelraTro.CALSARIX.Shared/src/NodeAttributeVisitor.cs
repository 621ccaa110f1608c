/*
 * Gathers the attribute nodes in a query tree. Each public method resets the shared
 * _nodeAttributes list, has the root accept this visitor so that VisitAttribute appends every
 * attribute reached, and then reduces that list. The reductions are distinct dimension names,
 * attributes distinct by value, or attributes distinct by the given comparer. The constructor flag
 * decides whether attribute collections are walked at all.
 */
using System.Collections.Generic;
using System.Linq;
using WelraTro.CALSARIX.Shared.Tree;

namespace WelraTro.CALSARIX.Shared
{
    public class NodeAttributeVisitor : DefaultQueryVisitor
    {
        private List<QueryNodeAttribute> _nodeAttributes;
        /// <summary>
        /// When false, VisitAttributeCollection stops the walk at every attribute collection, so
        /// only attributes reached outside such collections are gathered.
        /// </summary>
        private readonly bool _visitAttributeNodes;

        public NodeAttributeVisitor(bool visitAttributeNodes = true)
        {
            _visitAttributeNodes = visitAttributeNodes;
        }

        /// <summary>
        /// Distinct dimension names in visit order. For example, attributes Sales.Amount, Sales.Qty
        /// and Time.Year give ["Sales", "Time"].
        /// </summary>
        public string[] GetUniqueDimensionNames(QueryNode node)
        {
            _nodeAttributes = new List<QueryNodeAttribute>();
            node.Accept(this);
            return
                _nodeAttributes.Select(
                    attr => attr.DimensionName).Distinct().ToArray();
        }

        /// <summary>
        /// Distinct uses QueryNodeAttribute.Equals, so attributes with the same dimension,
        /// attribute, function and link chain collapse to the first one visited, even if their Ids
        /// differ.
        /// </summary>
        public QueryNodeAttributeCollection GetUniqueNodeAttributes(QueryNode node)
        {
            var result = new QueryNodeAttributeCollection();
            // A null root returns an empty collection before anything is visited.
            if (node == null)
                return result;
            _nodeAttributes = new List<QueryNodeAttribute>();
            node.Accept(this);
            result.AddRange(_nodeAttributes.Distinct());
            return result;
        }

        public QueryNodeAttributeCollection GetReferenceUniqueNodeAttributes(QueryNode node)
        {
            _nodeAttributes = new List<QueryNodeAttribute>();
            node.Accept(this);
            var result = new QueryNodeAttributeCollection();
            // Deduplicates with a ReferenceComparer instead of the value equality used by
            // GetUniqueNodeAttributes.
            result.AddRange(_nodeAttributes.Distinct(new ReferenceComparer<QueryNodeAttribute>()));
            return result;
        }

        public override QueryNode VisitAttributeCollection(QueryNodeAttributeCollection item)
        {
            if (_visitAttributeNodes)
            {
                // Defers to the base visit only when collections are to be walked. Otherwise it
                // returns null without calling the base visit.
                return base.VisitAttributeCollection(item);
            }
            return null;
        }

        public override QueryNode VisitAttribute(QueryNodeAttribute item)
        {
            // Returns null without calling the base visit, so nothing below an attribute is
            // walked.
            _nodeAttributes.Add(item);
            return null;
        }
    }
}
