/*
 * Builds trees of module dimensions and attributes, where each node holds a ModuleInfo in Value
 * that its constructor creates from the arguments. ModuleNode overrides CreateCollection so every
 * child list is a ModuleNodeCollection, which lets a collection search its subtree by name or by
 * unique name. ModuleNodeFactory creates nodes that share one ModuleInfo for each unique name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using WelraTro.Reporting.Rql;
using WelraTro.Toolkit;

namespace WelraTro.Reporting
{
	[XmlInclude(typeof(ModuleInfo))]
	public class ModuleNode : ItemNode
	{
		public const string DataFormat = "ModuleNode";

		[DefaultValue(ModuleStorageType.None)]
		public ModuleStorageType StorageType { get; set; }

		public int SequenceNumber { get; set; }

		/// <summary>
		/// Initializes a new instance of the ModuleNode class.
		/// </summary>
		public ModuleNode()
		{
		}

		/// <summary>
		/// These two constructors are the only ones that take a ModuleInfoType, and neither sets a
		/// dimension name; the other constructors always set Attribute.
		/// </summary>
		public ModuleNode(string name, string displayName, ModuleInfoType type) : this(name, displayName, null, type, ModuleStorageType.None)
		{
		}

		public ModuleNode(
			string name,
			string displayName,
			string formula,
			ModuleInfoType type,
			ModuleStorageType storageType = ModuleStorageType.None
		) : base(name)
		{
			Value = new ModuleInfo { Name = name, DisplayName = displayName, DisplayFormula = formula, Type = type };
			StorageType = storageType;
		}

		/// <summary>
		/// Shorthand for a foreign-key text attribute with AutoCreateParameter True and no lookup
		/// or formula.
		/// </summary>
		public ModuleNode(
			string name,
			string displayName,
			string dimensionName,
			ModuleStorageType storageType
		) : this(name, displayName, dimensionName, null, null, null, ModuleAttributeType.ForeignKey, ModuleAttributeDataType.Text, DefaultableBoolean.True, storageType)
		{
		}

		/// <summary>
		/// Like the shorthand above, but the caller chooses the attribute and data types;
		/// AutoCreateParameter is still True.
		/// </summary>
		public ModuleNode(
			string name,
			string displayName,
			string dimensionName,
			ModuleAttributeType attrType, 
			ModuleAttributeDataType dataType,
			ModuleStorageType storageType
		) : this(name, displayName, dimensionName, null, null, null, attrType, dataType, DefaultableBoolean.True, storageType)
		{
		}

		/// <summary>
		/// Lookup dimension and attribute are left null, so ModuleInfo's getters fall back to the
		/// dimension name and the node name.
		/// </summary>
		public ModuleNode(
			string name,
			string displayName,
			string dimensionName,
			string formula,
			ModuleAttributeType attrType, 
			ModuleAttributeDataType dataType,
			DefaultableBoolean autoCreateParameter,
			ModuleStorageType storageType
		) : this(name, displayName, dimensionName, null, null, formula, attrType, dataType, autoCreateParameter, storageType)
		{
		}

		public ModuleNode(
			string name, 
			string displayName, 
			string dimensionName, 
			string lookupDimension,
			string lookupAttribute,
			string formula, 
			ModuleAttributeType attrType, 
			ModuleAttributeDataType dataType, 
			DefaultableBoolean autoCreateParameter,
			ModuleStorageType storageType
		) : base(name)
		{
			Value = new ModuleInfo {
				Name = name,
				DisplayName = displayName,
				DimensionName = dimensionName,
				LookupDimension = lookupDimension,
				LookupAttribute = lookupAttribute,
				Type = ModuleInfoType.Attribute,
				AttributeType = attrType,
				DataType = dataType,
				DisplayFormula = formula,
				AutoCreateParameter = autoCreateParameter,
			};
			StorageType = storageType;
		}

		/// <summary>
		/// Returns the information about this attribute
		/// </summary>
		public ModuleInfo Info => (ModuleInfo) base.Value;

		/// <summary>
		/// UniqueName and Type read through Info, which casts Value, so they need Value to hold a
		/// ModuleInfo.
		/// </summary>
		public string UniqueName => Info.UniqueName;

		public ModuleInfoType Type => Info.Type;

		#region IDisplayNameProvider Members

		/// <summary>
		/// Reads from Info, not from the node's own DisplayName; KpiNode overrides this again to
		/// use DisplayName.
		/// </summary>
		public override string GetDisplayName()
		{
			return Info.GetDisplayName();
		}

		public string GetLookupDimension()
		{
			return Info.GetLookupDimension();
		}

		#endregion

		#region ItemNode Overrides

		/// <summary>
		/// Creates a collection suitable for holding modules
		/// </summary>
		/// <param name="parent">The parent node</param>
		/// <returns>The created collection</returns>
		protected override ItemNodeCollection CreateCollection(ItemNode parent)
		{
			// The cast holds because Nodes passes this node in. Every child list created on demand
			// is therefore a ModuleNodeCollection, which the cast in FindDimension relies on.
			return new ModuleNodeCollection((ModuleNode) parent);
		}

		#endregion

		#region Private Helpers

		/// <summary>
		/// Pre-order: this node comes first when it passes check, then each child's results in
		/// turn. Reading Nodes creates an empty child collection on every leaf it visits.
		/// </summary>
		private IEnumerable<ModuleNode> GetNodesRecursive(Func<ModuleNode,bool> check)
		{
			return (new[] { this }).Where(check).OfType<ModuleNode>().Union(Nodes.OfType<ModuleNode>().SelectMany(n => n.GetNodesRecursive(check)));
		}

		public IEnumerable<ModuleNode> GetStorageDimensions()
		{
			// The search includes this node itself.
			return GetNodesRecursive(n => n.StorageType == ModuleStorageType.Dimension);
		}

		#endregion
	}

	public class ModuleNodeCollection : ItemNodeCollection
	{
		public ModuleNodeCollection()
		{
		}

		internal ModuleNodeCollection(ModuleNode parent)
			: base(parent)
		{
		}

		/// <summary>
		/// Finds a specific dimension
		/// </summary>
		/// <param name="name">The name of the dimension to find</param>
		/// <returns></returns>
		public ModuleNode FindDimension(string name)
		{
			// Searches depth-first through the whole subtree, comparing Name case-insensitively at
			// every level, and returns the first node with a matching name whatever its Type. The
			// cast throws if the collection holds a node that is not a ModuleNode.
			foreach (ModuleNode node in this)
			{
				if (string.Compare(node.Name, name, StringComparison.InvariantCultureIgnoreCase) == 0)
					return node;

				var found = ((ModuleNodeCollection)node.Nodes).FindDimension(name);
				if (found != null)
					return found;
			}
			return null;
		}

		public override ItemNode FindNode(string uniqueName)
		{
			// Unlike the base FindNode, which matches Name, this compares UniqueName
			// case-insensitively. The same finder is passed down to child collections, so the rule
			// holds at every depth.
			return Find(uniqueName, true, (item, find) => String.Compare(((ModuleNode) item).UniqueName, uniqueName, StringComparison.InvariantCultureIgnoreCase) == 0);
		}
	}

	/// <summary>
	/// Caches one ModuleInfo per key from AttributeInfo.GetUniqueName(dimensionName, name), so all
	/// nodes this factory creates for the same pair share a single ModuleInfo object for as long as
	/// the factory lives.
	/// </summary>
	public class ModuleNodeFactory
	{
		private readonly Dictionary<string, ModuleInfo> m_infoCache = new Dictionary<string, ModuleInfo>();

		public ModuleNode Create(
			string name,
			string displayName,
			string dimensionName,
			string formula,
			ModuleAttributeType attrType,
			ModuleAttributeDataType dataType,
			DefaultableBoolean autoCreateParameter,
			ModuleStorageType storageType = ModuleStorageType.None
		)
		{
			return Create(name, displayName, dimensionName, null, null, formula, attrType, dataType, autoCreateParameter, storageType);
		}

		public ModuleNode Create(
			string name,
			string displayName,
			string dimensionName,
			string lookupDimension,
			string lookupAttribute,
			string formula,
			ModuleAttributeType attrType,
			ModuleAttributeDataType dataType,
			DefaultableBoolean autoCreateParameter,
			ModuleStorageType storageType = ModuleStorageType.None
		)
		{
			var node = new ModuleNode {Name = name, StorageType = storageType};
			var uniqueName = AttributeInfo.GetUniqueName(dimensionName, name);
			// On a cache hit, this call's display name, formula, types and lookup arguments are
			// ignored and the earlier ModuleInfo is reused. A change to Info through one node then
			// shows in every node sharing it; storage type stays per node.
			if (m_infoCache.ContainsKey(uniqueName))
			{
				node.Value = m_infoCache[uniqueName];
			}
			else
			{
				node.Value = new ModuleInfo
				{
					Name = name,
					DisplayName = displayName,
					DimensionName = dimensionName,
					LookupDimension = lookupDimension,
					LookupAttribute = lookupAttribute,
					Type = ModuleInfoType.Attribute,
					AttributeType = attrType,
					DataType = dataType,
					DisplayFormula = formula,
					AutoCreateParameter = autoCreateParameter
				};
				m_infoCache.Add(uniqueName, node.Info);
			}
			return node;
		}
	}
}
