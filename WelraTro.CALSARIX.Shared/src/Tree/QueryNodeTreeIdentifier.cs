/*
 * A node that pairs a tree identifier with an optional node identifier, both settable, and
 * dispatches to the visitor's tree-identifier method.
 */
namespace WelraTro.CALSARIX.Shared.Tree
{
    public class QueryNodeTreeIdentifier : QueryNode
    {
        public QueryNodeTreeIdentifier(QueryNodeIdentifier tree = null, QueryNodeIdentifier treeNode = null)
        {
            Tree = tree;
            TreeNode = treeNode;
        }

        /// <summary>
        /// The node comes first, so node A and tree B give "A.B". The result is empty when TreeNode
        /// is null, and Tree must be set whenever TreeNode is.
        /// </summary>
        public string SourceName => TreeNode != null ? TreeNode.SourceValue + "." + Tree.SourceValue : string.Empty;

        public QueryNodeIdentifier Tree { get; set; }

        public QueryNodeIdentifier TreeNode { get; set; }

        public override QueryNode Accept(IQueryVisitor visitor) => visitor.VisitTreeIdentifier(this);
    }
}
