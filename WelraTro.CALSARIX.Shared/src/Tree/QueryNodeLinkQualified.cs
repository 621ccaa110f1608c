using System;
using System.Diagnostics;

namespace WelraTro.CALSARIX.Shared.Tree
{
    /// <summary>
    /// The QueryNodeLinkQualified class.
    /// </summary>
    [DebuggerDisplay("{DebuggerDisplay()}")]
    public class QueryNodeLinkQualified : QueryNode, IEquatable<QueryNodeLinkQualified>
    {
        #region Initialization

        /// <summary>
        /// Initializes a new instance of the <see cref="QueryNodeLinkQualified"/> class.
        /// </summary>
        /// <param name="dimension">The dimension.</param>
        /// <param name="link">The link.</param>
        public QueryNodeLinkQualified(QueryNodeIdentifier dimension = null, QueryNodeIdentifier link = null)
        {
            // Both parts default to null; SourceName tolerates a null dimension but not a null
            // link.
            Link = link;
            Dimension = dimension;
        }
        #endregion Initialization

        #region Interface

        /// <summary>
        /// Gets or sets the dimension that this link links to.
        /// </summary>
        /// <value>
        /// The dimension.
        /// </value>
        public QueryNodeIdentifier Dimension { get; set; }

        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        public QueryNodeIdentifier Link { get; set; }

        /// <summary>
        /// Gets the name of the source.
        /// </summary>
        /// <value>
        /// The name of the source.
        /// </value>
        public string SourceName => Dimension != null ? (Dimension.SourceValue + "." + Link.SourceValue) : Link.SourceValue;

        #endregion Interface

        #region IQueryNode

        /// <inheritdoc/>
        public override QueryNode Accept(IQueryVisitor visitor)
        {
            // Dispatches to the visitor's qualified link handler.
            return visitor.VisitLinkQualified(this);
        }

        /// <summary>
        /// Equalses the specified other.
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns></returns>
        public bool Equals(QueryNodeLinkQualified other)
        {
            // Compares converted values of dimension and link; a missing dimension on both sides
            // matches, while a null link throws.
            return object.Equals(Dimension?.Value, other.Dimension?.Value) && Link.Value.Equals(other.Link.Value);
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.
        /// </returns>
        public override int GetHashCode()
        {
            // XOR makes the hash symmetric, so swapping dimension and link values yields the same
            // hash code.
            return (Dimension?.Value.GetHashCode() ?? 0) ^ Link.Value.GetHashCode();
        }

        #endregion IQueryNode
    }
}
