/*
 * Rewrites the attribute nodes of a query tree for one model link. Attributes on the link's from
 * or to dimension are rebuilt through the attribute builder with the link chain for their side,
 * and to-side attributes also get the given function definition. Attributes of other dimensions,
 * and attributes with nothing to add, are returned unchanged.
 */
namespace WelraTro.CALSARIX.MetaProcessing
{
    using Framework.Meta;
    using Shared;
    using Shared.Tree;

    public class LinkAttributeNodeReplacerVisitor : DefaultQueryVisitor
    {
        private readonly Link _metaLink;
        private readonly QueryNodeLinkQualified _fromLink;
        private readonly string _functionDefinitionName;
        private readonly MetaModel _model;
        private readonly INodeAttributeBuilder _nodeAttributeBuilder;
        private readonly QueryNodeLinkQualified _toLink;

        public LinkAttributeNodeReplacerVisitor(INodeAttributeBuilder nodeAttributeBuilder, MetaModel model, Link metaLink, string functionDefinitionName,
            QueryNodeLinkQualified fromLink, QueryNodeLinkQualified toLink) : base(true, true)
        {
            _model = model;
            _nodeAttributeBuilder = nodeAttributeBuilder;
            _metaLink = metaLink;
            _functionDefinitionName = functionDefinitionName;
            _fromLink = fromLink;
            _toLink = toLink;
        }

        public override QueryNode VisitAttribute(QueryNodeAttribute item)
        {
            bool isTo = item.DimensionName == _metaLink.ToName;
            bool isFrom = item.DimensionName == _metaLink.FromName;

            if (!(isFrom || isTo))
            {
                return item;
            }

            // Only the to side gets the function definition; when from and to are the same
            // dimension, the attribute takes both the function and the from chain.
            QueryNodeFunctionDefinitionName functionDefinition = isTo && !string.IsNullOrEmpty(_functionDefinitionName)
                ? new QueryNodeFunctionDefinitionName(_functionDefinitionName)
                : null;
            // When no qualified link is given for that side, the chain is null.
            QueryNodeLinkChain linkChain = isFrom ? GetLinkChain(_fromLink) : GetLinkChain(_toLink);

            return functionDefinition != null || linkChain !=null
                ? _nodeAttributeBuilder.GetAttributeNode(item.DimensionAttribute, functionDefinition, linkChain)
                : item;
        }

        private QueryNodeLinkChain GetLinkChain(QueryNodeLinkQualified link)
        {
            if(link == null)
            {
                return null;
            }
            // The link is found by the dimension and link names held as leaf values on the
            // qualified link, and the new chain copies that link's from and to names.
            Link linkDefinition = _model.FindLinkByName(((QueryNodeLeaf)link.Dimension).Value, ((QueryNodeLeaf)link.Link).Value);

            return new QueryNodeLinkChain(link) { FromDimensionName = linkDefinition.FromName, ToDimensionName = linkDefinition.ToName };
        }
    }
}
