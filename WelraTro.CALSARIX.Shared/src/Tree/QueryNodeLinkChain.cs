using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace WelraTro.CALSARIX.Shared.Tree
{
    /// <summary>
    /// The QueryNodeLinkChain class.
    /// </summary>
    [DebuggerDisplay("{DebuggerDisplay()}")]
    public class QueryNodeLinkChain : QueryNode, IEquatable<QueryNodeLinkChain>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="QueryNodeLinkChain"/> class.
        /// </summary>
        public QueryNodeLinkChain()
        {
            // Starts with an empty list so AddLink can append without a null check.
            Links = new List<QueryNodeLinkQualified>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="QueryNodeLinkChain"/> class.
        /// </summary>
        /// <param name="link">The link.</param>
        public QueryNodeLinkChain(QueryNodeLinkQualified link)
        {
            Links = new List<QueryNodeLinkQualified>
            {
                link
            };
        }

        /// <summary>
        /// Gets or sets the links.
        /// </summary>
        public List<QueryNodeLinkQualified> Links { get; set; }

        /// <summary>
        /// Gets or sets the name of the from dimension.
        /// </summary>
        public string FromDimensionName { get; set; }

        /// <summary>
        /// Gets or sets the name of the to dimension.
        /// </summary>
        public string ToDimensionName { get; set; }

        /// <inheritdoc/>
        public override QueryNode Accept(IQueryVisitor visitor)
        {
            return visitor.VisitLinkChain(this);
        }

        /// <summary>
        /// Adds the link.
        /// </summary>
        /// <param name="link">The link.</param>
        /// <returns>QueryNodeLinkChain</returns>
        public QueryNodeLinkChain AddLink(QueryNodeLinkQualified link)
        {
            // Returns this instance so links can be appended in a chain of calls.
            Links.Add(link);
            return this;
        }

        /// <inheritdoc/>
        public bool Equals(QueryNodeLinkChain obj)
        {
            // A null argument is never equal.
            if (obj == null)
            {
                return false;
            }
            QueryNodeLinkChain link = obj;
            // Order matters: two chains with the same links in a different order are not equal.
            return this.Links.SequenceEqual(link.Links);
        }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            return Equals(obj as QueryNodeLinkChain);
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            // XOR of per-link hashes ignores order, so reordered chains share a hash while Equals
            // still tells them apart; an empty chain hashes to 0.
            return Links.Any() ? Links.Select(l => (l.Dimension == null ? 0 : l.Dimension.Value.GetHashCode()) ^ l.Link.Value.GetHashCode()).Aggregate(0, (current, code) => current == 0 ? code : current ^ code) : 0;
        }
    }
}
