using System.Collections.Generic;
using System.Diagnostics;

namespace WelraTro.CALSARIX.Shared.Tree
{
    /// <summary>
    /// The QueryNodeLink class.
    /// </summary>
    [DebuggerDisplay("QueryNodeLink: {FromDimensionName} => {ToDimensionName}")]
    public class QueryNodeLink : QueryNode
    {
        #region Initialization

        /// <summary>
        /// Initializes a new instance of the <see cref="QueryNodeLink"/> class.
        /// </summary>
        public QueryNodeLink() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="QueryNodeLink"/> class with passed <see cref="QueryNodeLinkQualified"/> instances.
        /// </summary>
        /// <param name="fromLink">From link.</param>
        /// <param name="toLink">To link.</param>
        public QueryNodeLink(QueryNodeLinkQualified fromLink, QueryNodeLinkQualified toLink)
        {
            // Each side becomes a one-link chain; a null side leaves the chain null rather than
            // empty.
            FromLinkChain = fromLink == null ? null : new QueryNodeLinkChain(fromLink);
            ToLinkChain = toLink == null ? null : new QueryNodeLinkChain(toLink);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="QueryNodeLink"/> class.
        /// </summary>
        /// <param name="link">The link.</param>
        public QueryNodeLink(QueryNodeLink link)
        {
            // Attribute lists are copied into new lists so adding to the copy does not change the
            // source link; the attribute nodes themselves are shared.
            FromDimensionAttributes = link.FromDimensionAttributes != null ? new List<QueryNodeDimensionAttribute>(link.FromDimensionAttributes) : null;
            FromDimensionId = link.FromDimensionId;
            FromDimensionName = link.FromDimensionName;
            FromFunctionDefinition = link.FromFunctionDefinition;
            // Link chains and the condition tree are shared references, not copied, so changing
            // them affects both links.
            FromLinkChain = link.FromLinkChain;
            LinkConditionTree = link.LinkConditionTree;
            LinkType = link.LinkType;
            ToDimensionAttributes = link.ToDimensionAttributes != null ? new List<QueryNodeDimensionAttribute>(link.ToDimensionAttributes) : null;
            ToDimensionId = link.ToDimensionId;
            ToDimensionName = link.ToDimensionName;
            ToFunctionDefinition = link.ToFunctionDefinition;
            ToLinkChain = link.ToLinkChain;
        }

        #endregion Initialization

        #region Interface

        /// <summary>
        /// Gets or sets the from dimension attributes.
        /// </summary>
        /// <value>
        /// The from dimension attributes.
        /// </value>
        public IEnumerable<QueryNodeDimensionAttribute> FromDimensionAttributes { get; set; }

        /// <summary>
        /// Gets the from dimension ID.
        /// </summary>
        /// <value>
        /// The from dimension ID.
        /// </value>
        public string FromDimensionId { get; set; }

        /// <summary>
        /// Gets the name of the from dimension.
        /// </summary>
        /// <value>
        /// The name of the from dimension.
        /// </value>
        public string FromDimensionName { get; set; }

        /// <summary>
        /// Gets the from function definition to be used to interpret the link from dimension.
        /// </summary>
        /// <value>
        /// The <see cref="string"/>.
        /// </value>
        public string FromFunctionDefinition { get; set; }

        /// <summary>
        /// Gets the from link chain.
        /// </summary>
        /// <value>
        /// The from link chain.
        /// </value>
        public QueryNodeLinkChain FromLinkChain { get; set; }

        /// <summary>
        /// Gets or sets the link condition tree.
        /// </summary>
        /// <value>
        /// The link condition tree.
        /// </value>
        public QueryNodePredicateExpression LinkConditionTree { get; set; }

        /// <summary>
        /// Gets or sets the type of the link.
        /// </summary>
        /// <value>
        /// The type of the link.
        /// </value>
        public LinkType LinkType { get; set; }

        /// <summary>
        /// Gets or sets the to dimension attributes.
        /// </summary>
        /// <value>
        /// The to dimension attributes.
        /// </value>
        public IEnumerable<QueryNodeDimensionAttribute> ToDimensionAttributes { get; set; }

        /// <summary>
        /// Gets the to dimension ID.
        /// </summary>
        /// <value>
        /// The to dimension ID.
        /// </value>
        public string ToDimensionId { get; set; }

        /// <summary>
        /// Gets the name of the to dimension.
        /// </summary>
        /// <value>
        /// The name of the to dimension.
        /// </value>
        public string ToDimensionName { get; set; }

        /// <summary>
        /// Gets the To function definition to be used to interpret the link from dimension.
        /// </summary>
        /// <value>
        /// The <see cref="string"/>.
        /// </value>
        public string ToFunctionDefinition { get; set; }

        /// <summary>
        /// Gets the to link chain.
        /// </summary>
        /// <value>
        /// The to link chain.
        /// </value>
        public QueryNodeLinkChain ToLinkChain { get; set; }
        #endregion Interface

        #region IQueryNode

        /// <inheritdoc/>
        public override QueryNode Accept(IQueryVisitor visitor)
        {
            // Dispatches to the visitor's link handler.
            return visitor.VisitLink(this);
        }

        #endregion IQueryNode
    }
}
