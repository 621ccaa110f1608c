/*
 * Collects query links but keeps only the first link for each combination of from-dimension name,
 * to-dimension name and to-function definition; visitors reach it through VisitLinkCollection.
 */
using System.Collections.Generic;
using System.Linq;

namespace WelraTro.CALSARIX.Shared.Tree
{
    /// <summary>
    /// The QueryNodeLinkCollection class.
    /// </summary>
    public class QueryNodeLinkCollection : QueryNodeCollection<QueryNodeLink>
    {
        /// <inheritdoc/>
        public QueryNodeLinkCollection() : base() { }

        /// <inheritdoc/>
        public QueryNodeLinkCollection(IEnumerable<QueryNodeLink> links) : base(links) { }

        /// <summary>
        /// Adds the specified node.
        /// </summary>
        /// <param name="node">The node.</param>
        public override void Add(QueryNodeLink node)
        {
            // Link chains, condition tree and link type are not compared, so a link that differs
            // only there is dropped; two null names count as equal.
            if (!this.Any(l => l.FromDimensionName == node.FromDimensionName && l.ToDimensionName == node.ToDimensionName && l.ToFunctionDefinition == node.ToFunctionDefinition))
            {
                base.Add(node);
            }
        }

        /// <summary>
        /// Adds the range.
        /// </summary>
        /// <param name="nodes">The nodes.</param>
        public override void AddRange(IEnumerable<QueryNodeLink> nodes)
        {
            // Going through Add keeps the duplicate check, also against nodes added earlier in the
            // same batch.
            foreach (QueryNodeLink queryNodeLink in nodes)
            {
                Add(queryNodeLink);
            }
        }

        /// <inheritdoc/>
        public override QueryNode Accept(IQueryVisitor visitor)
        {
            return visitor.VisitLinkCollection(this);
        }
    }
}
