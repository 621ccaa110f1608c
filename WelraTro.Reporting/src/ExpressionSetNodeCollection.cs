/*
 * Collection of expression set nodes that copies by cloning each child and resolves an expression
 * node by set name and node name.
 */
using System.Collections.Generic;
using System.Linq;

namespace WelraTro.Reporting
{
	#region ExpressionSetNodeCollection Class

	public class ExpressionSetNodeCollection : ItemNodeCollection
	{
		#region Constructors
		public ExpressionSetNodeCollection() { }
		public ExpressionSetNodeCollection(IEnumerable<ExpressionSetNode> nodes) { AddRange(nodes); }
		public ExpressionSetNodeCollection(ExpressionSetNodeCollection source) { CopyFrom(source); }
		#endregion
		internal ExpressionSetNodeCollection(ItemNode parent) : base(parent) { }

		public void CopyFrom(ExpressionSetNodeCollection source)
		{
			foreach (ItemNode child in source)
			{
				Add(child.Clone());
			}
		}

		public ExpressionNode Find(string setName, string nodeName)
		{
			ExpressionSetNode setNode;
			// Without a set name, the first child that has a node of that name is taken, and the
			// as cast makes a non-ExpressionSetNode child yield null. The explicit casts below
			// throw on other node types.
			if (setName == null)
			{
				setNode = (this.FirstOrDefault(set => set.Nodes.Any(exp => exp.Name == nodeName)) as ExpressionSetNode);
			}
			else
			{
				setNode = (ExpressionSetNode)Find(setName, false);
			}
			if (setNode != null)
			{
				return (ExpressionNode)setNode.Nodes.FindExact(nodeName);
			}
			return null;
		}
	}
	#endregion

}
