using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using WelraTro.Reporting.Rql;
using WelraTro.Toolkit;

namespace WelraTro.Reporting
{
	/// <summary>
	/// Serialization needs every derived node type listed here so a tree holding them round-trips
	/// as ItemNode.
	/// </summary>
	[XmlInclude(typeof(AccessNode))]
	[XmlInclude(typeof(KpiNode))]
	[XmlInclude(typeof(KpiSetNode))]
	[XmlInclude(typeof(ModuleNode))]
	[XmlInclude(typeof(ModuleInfo))]
	[XmlInclude(typeof(ExpressionSetNode))]
	[XmlInclude(typeof(ExpressionNode))]
	[XmlInclude(typeof(ParameterNode))]
	[XmlInclude(typeof(FunctionNode))]
	[XmlInclude(typeof(DrillToDefinitionNode))]
	public class ItemNode : DisplayNameValueItem, IComparable<ItemNode>
	{
		public const char DefaultSeparator = '.';

		/// <summary>
		/// The collection this node sits in; its Parent is this node's parent, so Parent and Root
		/// come from it.
		/// </summary>
		private ItemNodeCollection m_container;
		private ItemNodeCollection m_nodes;

		public ItemNode() : this(null, null)
		{
		}

		public ItemNode(string name) : this(name, null)
		{
		}

		public ItemNode(string name, object value) : base(name, value)
		{
		}

		/// <summary>
		/// The given collection is adopted: its Parent becomes this node, so it must not also
		/// belong to another node.
		/// </summary>
		public ItemNode(string name, object value, ItemNodeCollection nodes) : base(name, value)
		{
			nodes.Parent = this;
			m_nodes = nodes;
		}

		/// <summary>
		/// Gets or sets if the node is marked as deprecated
		/// </summary>
		public bool Deprecated { get; set; }

		/// <summary>
		/// Clones the current node and all its substructure.
		/// </summary>
		/// <returns></returns>
		public virtual ItemNode Clone()
		{
			var newNode = new ItemNode(Name, Value) {DisplayName = DisplayName};
			if (m_nodes != null)
			{
				foreach (var nodeItem in Nodes)
				{
					newNode.Nodes.Add(nodeItem.Clone());
				}
			}

			return newNode;
		}

		/// <summary>
		/// Returns the parent container or <b>NULL </b>if this node is not in a collection.
		/// </summary>
		[XmlIgnore, Browsable(false)]
		public ItemNodeCollection Container
		{
			get { return m_container; }
			internal set { m_container = value; }
		}

		/// <summary>
		/// Returns the parent node of this node or null if it is the root node
		/// </summary>
		[XmlIgnore, Browsable(false)]
		public ItemNode Parent
		{
			get
			{
				if (m_container != null)
					return m_container.Parent;
				return null;
			}
		}

		/// <summary>
		/// Returns the root node of the tree (note - if this node is the only
		/// node in a sub tree then the node will return itself as root).
		/// </summary>
		[XmlIgnore, Browsable(false)]
		public ItemNode Root
		{
			// Walks up until a node has no container, so a detached subtree reports its own top
			// node as root.
			get { return Parent?.Root ?? this; }
		}

		/// <summary>
		/// True if this node is the root node.
		/// </summary>
		[Browsable(false)]
		public bool IsRoot
		{
			get { return Parent == null; }
		}

		/// <summary>
		/// Returns true if this node has any children.
		/// </summary>
		[Browsable(false)]
		public bool HasChildren
		{
			get { return m_nodes != null && m_nodes.Count > 0; }
		}

		/// <summary>
		/// Returns the nesting level of this node in the tree.  First level = 0.
		/// </summary>
		[Browsable(false)]
		public int Level
		{
			// Root is level 0, its children 1, and so on.
			get { return (Parent?.Level ?? -1) + 1; }
		}

		/// <summary>
		/// Gets the collection of child nodes or an empty collection if there are no child nodes.
		/// </summary>
		[Browsable(false)]
		public ItemNodeCollection Nodes
		{
			// The child collection is created on first access via CreateCollection so subclasses
			// can supply a typed collection; reading Nodes therefore never returns null.
			get { return m_nodes ?? (m_nodes = CreateCollection(this)); }
		}

		/// <summary>
		/// Gets all the child leaves (not simple or grouping nodes)
		/// </summary>
		public virtual IEnumerable<ItemNode> Leaves
		{
			get
			{
				if (HasChildren)
				{
					foreach (var node in m_nodes)
					{
						foreach (var leaf in node.Leaves)
							yield return leaf;
					}
				}
				else
				{
					yield return this;
				}
			}
		}

		/// <summary>
		/// Gets the total number of nodes directly or indrectly under this node.
		/// </summary>
		public int ChildrenCount
		{
			get
			{
				int count = 0;
				if (m_nodes != null)
				{
					count = m_nodes.Count;
					foreach (var node in m_nodes)
						count += node.ChildrenCount;
				}
				return count;
			}
		}

		public string GetPath()
		{
			return GetPath(DefaultSeparator, false);
		}

		public string GetPath(bool excludeRoot)
		{
			return GetPath(DefaultSeparator, excludeRoot);
		}

		public string GetPath(char pathSeparator)
		{
			return GetPath(pathSeparator, false);
		}

		public string GetPath(char pathSeparator, bool excludeRoot)
		{
			// With excludeRoot the root's name is dropped, so a node "c" under "b" under root "a"
			// gives "b.c" instead of "a.b.c".
			if (Parent == null || (excludeRoot && Parent.Parent == null))
				return Name;

			return Parent.GetPath(pathSeparator, excludeRoot) + pathSeparator + Name;
		}

		public string GetDisplayPath(bool excludeRoot)
		{
			return GetDisplayPath(DefaultSeparator, excludeRoot);
		}

		public string GetDisplayPath(char pathSeparator, bool excludeRoot)
		{
			if (Parent == null || (excludeRoot && Parent.Parent == null))
				return GetDisplayName();

			return Parent.GetDisplayPath(pathSeparator, excludeRoot) + pathSeparator + GetDisplayName();
		}

		public string GetDisplayPath(string pathSeparator, bool excludeRoot)
		{
			if (Parent == null || (excludeRoot && Parent.Parent == null))
				return GetDisplayName();

			return Parent.GetDisplayPath(pathSeparator, excludeRoot) + pathSeparator + GetDisplayName();
		}

		protected virtual ItemNodeCollection CreateCollection(ItemNode parent)
		{
			return new ItemNodeCollection(parent);
		}

		/// <summary>
		/// Hash is by reference identity, so two nodes with equal names still hash differently.
		/// </summary>
		public override int GetHashCode()
		{
			return RuntimeHelpers.GetHashCode(this);
		}

		/// <summary>
		/// Orders by DisplayName; throws if this node's DisplayName is null.
		/// </summary>
		public int CompareTo(ItemNode other)
		{
			return this.DisplayName.CompareTo(other.DisplayName);
		}
	}
}
