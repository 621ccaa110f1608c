using System.Diagnostics.CodeAnalysis;
using WelraTro.Toolkit;
using System.Xml.Serialization;

namespace WelraTro.Reporting.Report.Definition
{
	/// <summary>
	/// A tree node that wraps a DefinitionItem. Type and Bounds come from the item.
	/// </summary>
	public class DefinitionNode : INamedObject
	{
		/// <summary>
		/// This constructor leaves Item and Nodes null, so the members that read them throw on a
		/// node built this way.
		/// </summary>
		public DefinitionNode()
		{
			// Required for Serialization.
		}

		public DefinitionNode(DefinitionItem item)
		{
			this.Item = item;
			this.Nodes = new DefinitionNodeCollection(this);
		}

		#region Properties

		public DefinitionItem Item { get; }

		public DefinitionItemType Type => this.Item.Bounds.Type;

		public ItemBounds Bounds => this.Item.Bounds;

		#region Tree Properties

		/// <summary>
		/// Returns whether this node does not have any <see cref="Parent" /> node.
		/// </summary>
		public bool IsOuterParent => this.Parent == null;

		/// <summary>
		/// Returns the parent node of this node or <see langword="null" /> if it's
		/// <see cref="IsOuterParent" />.
		/// </summary>
		[XmlIgnore]
		public DefinitionNode Parent { get; internal set; }

		/// <summary>
		/// Returns the <see cref="DefinitionNode" /> at the top of the <see cref="Parent" />
		/// hierarchy.
		/// </summary>
		public DefinitionNode OuterParent
		{
			get
			{
				DefinitionNode node = this;
				// The walk follows Parent links upward. A cycle in the links would never end.
				while (!node.IsOuterParent)
				{
					node = node.Parent;
				}
				return node;
			}
		}

		/// <summary>
		/// Returns the child nodes of this node.
		/// </summary>
		public DefinitionNodeCollection Nodes { get; }

		/// <summary>
		/// Returns the depth level of this node.
		/// </summary>
		public int Level
		{
			get
			{
				if (this.IsOuterParent)
					return 0;
				return this.Parent.Level + 1;
			}
		}

		#endregion Tree Properties

		#endregion

		public bool Contains(DefinitionItem item)
		{
			// This uses the one-argument Contains overload, not the containment overload used by
			// the collection lookups.
			return this.Bounds.Contains(item.Bounds);
		}

		public override string ToString()
		{
			return this.Item.ToString();
		}

		/// <summary>
		/// Name comes from the item's Id, which is what the named list lookups key on.
		/// </summary>
		string INamedObject.Name => this.Item.Id.ToString();
	}
}
