/*
 * Walks a query tree and gathers its dimension attribute nodes, dropping repeats, and can reduce
 * them to distinct dimension names. The list is replaced at the start of each walk, so an instance
 * holds the results of its latest walk only.
 */
using System.Collections.Generic;
using System.Linq;
using WelraTro.CALSARIX.Shared;
using WelraTro.CALSARIX.Shared.Tree;

namespace WelraTro.CALSARIX.MetaProcessing
{
	public class DimensionVisitor : DefaultQueryVisitor
	{
		private List<QueryNodeDimensionAttribute> _referredDimensionAttributes;

		public IEnumerable<string> GetUniqueDimensionNames(QueryNode node)
		{
			return GetUniqueDimensionAttributes(node).Select(item => item.Dimension.Value).Distinct().ToList();
		}

		public IEnumerable<QueryNodeDimensionAttribute> GetUniqueDimensionAttributes(QueryNode node)
		{
			_referredDimensionAttributes = new List<QueryNodeDimensionAttribute>();
			node.Accept(this);
			return _referredDimensionAttributes;
		}

		public override QueryNode VisitDimensionAttribute(QueryNodeDimensionAttribute item)
		{
			// Repeats are found with the node type's own equality, so equal nodes at different
			// places are kept once.
			if (!_referredDimensionAttributes.Contains(item))
			{
				_referredDimensionAttributes.Add(item);
			}
			return null;
		}
	}
}
