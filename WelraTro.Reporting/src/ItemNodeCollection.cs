using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace WelraTro.Reporting
{
	/// <summary>
	/// A list that keeps each node's Container in step with membership; only the non-virtual Add,
	/// Insert, Remove and Clear here do that, so calls through List&lt;ItemNode&gt; bypass it.
	/// </summary>
	public class ItemNodeCollection : List<ItemNode>
	{
		private ItemNode m_parent;

		public ItemNodeCollection()
		{
		}

		protected internal ItemNodeCollection(ItemNode parent)
		{
			m_parent = parent;
		}

		/// <summary>
		/// Returns the node containing this collection or null if this collection is 
		/// the root collection of the tree.
		/// </summary>
		[XmlIgnore]
		public ItemNode Parent
		{
			get { return m_parent; }
			protected internal set { m_parent = value; }
		}

		/// <summary>
		/// Add a node to this collection.
		/// </summary>
		/// <param name="node">The node to add</param>
		public void Add(ItemNode node)
		{
			node.Container = this;
			base.Add(node);
		}

		public void AddRange(IEnumerable<ItemNode> nodes)
		{
			foreach (var item in nodes)
				Add(item);
		}

		public bool Remove(ItemNode node)
		{
			var retval = base.Remove(node);
			if (retval)
			{
				node.Container = null;
			}
			return retval;
		}

		/// <summary>
		/// Removes by exact path and, when asked, climbs removing parents that became empty; a node
		/// with no parent, that is a top-level node, is never removed this way.
		/// </summary>
		public bool Remove(string path, char pathSeparator = ItemNode.DefaultSeparator, bool removeEmptyParents = true)
		{
			var node = FindExact(path, pathSeparator);
			if (node != null && node.Parent != null)
			{
				var parent = node.Parent;
				parent.Nodes.Remove(node);

				if (removeEmptyParents && parent.Nodes.Count == 0)
				{
					// The parent's path is searched from this collection again, so this only works
					// when this collection is the tree's top level.
					Remove(parent.GetPath(), pathSeparator, removeEmptyParents);
				}
				return true;
			}
			return false;
		}

		public void Insert(int index, ItemNode node)
		{
			node.Container = this;
			base.Insert(index, node);
		}

		public void Clear()
		{
			// Containers are cleared before the list is emptied so the removed nodes no longer
			// report a parent.
			foreach (var node in this)
			{
				node.Container = null;
			}
			base.Clear();
		}

		/// <summary>
		/// Check if a node with a given name exists in this collection, compared case insensitively.
		/// </summary>
		/// <param name="name">The name to search for</param>
		/// <returns></returns>
		public bool Contains(string name)
		{
			foreach (var item in this)
			{
				if (string.Compare(item.Name, name, StringComparison.InvariantCultureIgnoreCase) == 0)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Find the item partially matching the path (recursive)
		/// </summary>
		/// <param name="partialPath">The partial path to find (file.fld)</param>
		/// <returns>The partially matching item</returns>
		public ItemNode Find(string partialPath)
		{
			return Find(partialPath, true);
		}

		/// <summary>
		/// Find the item partially matching the path
		/// </summary>
		/// <param name="partialPath">The partial path to find (file.fld)</param>
		/// <param name="recursive">True to search sub nodes</param>
		/// <returns>The partially matching item</returns>
		public ItemNode Find(string partialPath, bool recursive)
		{
			return Find(partialPath, recursive, (item, find) => string.Compare(item.Name, partialPath, StringComparison.InvariantCultureIgnoreCase) == 0);
		}

		public virtual ItemNode FindNode(string uniqueName)
		{
			return Find(uniqueName);
		}

		/// <summary>
		/// Depth-first: each item is tested before its own children and before later siblings.
		/// </summary>
		protected ItemNode Find(string partialPath, bool recursive, Func<ItemNode, string, bool> finder)
		{
			foreach (var item in this)
			{
				if (finder(item, partialPath))
					return item;
				else if (recursive && item.HasChildren)
				{
					var found = item.Nodes.Find(partialPath, recursive, finder);
					if (found != null)
						return found;
				}
			}
			return null;
		}

		/// <summary>
		/// Find an item that matches the path exactly
		/// </summary>
		/// <param name="path">The path to find</param>
		/// <returns>The matching item</returns>
		public ItemNode FindExact(string path)
		{
			return FindExact(path, '.');
		}

		/// <summary>
		/// Find an item that matches the path exactly
		/// </summary>
		/// <param name="path">The path to find</param>
		/// <param name="pathSeparator">The path separator for the path</param>
		/// <returns>The matching item</returns>
		public ItemNode FindExact(string path, char pathSeparator)
		{
			// Null or empty paths find nothing.
			if (string.IsNullOrEmpty(path))
				return null;

			string[] segments = path.Split(pathSeparator);
			return FindExact(this, segments, 0);
		}

		/// <summary>
		/// Segments match case-sensitively, and only the first sibling with the matching name is
		/// followed; a duplicate name further along is never tried.
		/// </summary>
		private ItemNode FindExact(ItemNodeCollection nodes, string[] segments, int index)
		{
			foreach (var node in nodes)
			{
				if (node.Name == segments[index])
				{
					if (++index == segments.Length)
					{
						// If this is the last segment then we should have a match!
						return node;
					}
					else
					{
						return FindExact(node.Nodes, segments, index);
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Return all the leaf nodes
		/// </summary>
		public IEnumerable<ItemNode> Leaves
		{
			get
			{
				foreach (var node in this)
				{
					foreach (var leaf in node.Leaves)
						yield return leaf;
				}
			}
		}
	}
}
