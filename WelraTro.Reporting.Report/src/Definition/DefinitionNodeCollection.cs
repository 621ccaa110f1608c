/*
 * Keeps the child nodes of one owner node: InternalAdd sets each node's Parent to that owner,
 * while AddFlat stores a node and leaves its Parent unchanged.
 */
using WelraTro.Toolkit;

namespace WelraTro.Reporting.Report.Definition
{
	public class DefinitionNodeCollection : NamedList<DefinitionNode>
	{
		private readonly DefinitionNode _parent;

		public DefinitionNodeCollection() : this(null)
		{
		}

		public DefinitionNodeCollection(DefinitionNode parent)
		{
			_parent = parent;
		}

		public void AddFlat(DefinitionNode node)
		{
			base.InternalAdd(node);
		}

		protected override void InternalAdd(DefinitionNode node)
		{
			// With the parameterless constructor the owner is null, so nodes added here become
			// outer parents.
			node.Parent = _parent;
			base.InternalAdd(node);
		}
	}
}
