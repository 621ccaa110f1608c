/*
 * A tree reference paired with the node property to read, plus a settable set of item nodes. It
 * derives a column-style Id and a dotted path from the identifier's values.
 */
using System.Collections.Generic;
using WelraTro.Toolkit;

namespace WelraTro.CALSARIX.Shared.Tree
{
    public class QueryNodeTreeItem : QueryNode
    {
        public QueryNodeTreeItem(QueryNodeTreeIdentifier treePath, QueryNodeIdentifier propertyName = null)
        {
            TreePathId = treePath;
            // With no property name the item reads DisplayName. Otherwise the identifier's Value
            // is parsed by TypeUtils.EnumParse, so "Code" yields the same value as Name.
            TreeProperty = propertyName == null ? TreeNodeProperty.DisplayName : TypeUtils.EnumParse<TreeNodeProperty>(propertyName.Value);
        }

        public string Id
        {
            get
            {
                // Tree T, node N and DisplayName give TREE_T_N.DisplayName. Without a node the
                // middle part is empty, as in TREE_T_.DisplayName.
                return string.Format("TREE_{0}_{1}.{2}", TreePathId.Tree.Value, TreePathId.TreeNode == null ? string.Empty : TreePathId.TreeNode.Value, TreeProperty.ToString());
            }
        }

        public QueryNodeTreeIdentifier TreePathId { get; }

        public string TreePath
        {
            get
            {
                // The tree comes first here, which is the reverse of SourceName, and Value is used
                // rather than SourceValue.
                if (TreePathId.TreeNode != null)
                    return string.Format("{0}.{1}", TreePathId.Tree.Value, TreePathId.TreeNode.Value);
                return TreePathId.Tree.Value;
            }
        }

        public IEnumerable<QueryNodeTreeItemNode> Nodes { get; set; }

        public TreeNodeProperty TreeProperty { get; }

        public override QueryNode Accept(IQueryVisitor visitor) => visitor.VisitTreeItem(this);
    }
}
