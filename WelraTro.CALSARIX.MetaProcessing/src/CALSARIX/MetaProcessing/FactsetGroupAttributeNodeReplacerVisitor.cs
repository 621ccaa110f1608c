using System.Linq;
using WelraTro.Framework.Meta;
using WelraTro.CALSARIX.Shared;
using WelraTro.CALSARIX.Shared.Tree;

namespace WelraTro.CALSARIX.MetaProcessing
{
	/// <summary>
	/// Highly coupled visitor to be used by QueryNodeAttribute.CreateForeachFactsetGroup
	/// </summary>
	public class FactsetGroupAttributeNodeReplacerVisitor : DefaultQueryVisitor
	{
		private readonly MetaModel _model;
		private readonly INodeAttributeBuilder _nodeAttributeBuilder;

		public FactsetGroupAttributeNodeReplacerVisitor(INodeAttributeBuilder nodeAttributeBuilder, MetaModel model) : base(true, true)
		{
			_model = model;
			_nodeAttributeBuilder = nodeAttributeBuilder;
		}

		public override QueryNode VisitAttribute(QueryNodeAttribute item)
		{
			//It is not so robust, because only the first link is taken for replacement,
			//It's case sensitive link match
		    // ReSharper disable once InvertIf
		    if (item.LinkChain != null && item.LinkChain.Links.Count > 1)
            {
                item.LinkChain = ShortenLinkChain(item.LinkChain);
            }

            return item;
		}

	    private QueryNodeLinkChain ShortenLinkChain(QueryNodeLinkChain linkChain)
	    {
	        // Keeps only the last link and takes the chain's end dimensions from that model link,
	        // so the chain runs straight between those two dimensions.
	        var qnLink = linkChain.Links.Last();
	        // The lookup is by the dimension and link names exactly as written in the node; the
	        // result is used without a null check.
	        var link = _model.FindLinkByName(
	            dimensionName: qnLink.Dimension.Value, 
	            linkName: qnLink.Link.Value);
	        return new QueryNodeLinkChain(qnLink)
	        {
	            FromDimensionName = link.FromName, 
	            ToDimensionName = link.ToName
	        };
	    }
	}
}
