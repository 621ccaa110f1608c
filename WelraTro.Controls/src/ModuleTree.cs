/*
 * Supplies event-argument types for tree selection, node double-click and drill-to management,
 * plus two ITreeControlUIHelper implementations that map module and KPI nodes to image-list
 * indexes and decide which nodes a tree includes. Each helper is used through its static Instance,
 * so any state set on it is shared by every caller.
 */
using System;
using System.Windows.Forms;
using Infragistics.Win.UltraWinEditors;
using ComboBox = System.Windows.Forms.ComboBox;
using DataGridView = System.Windows.Forms.DataGridView;
using DataGridViewCellStyle = System.Windows.Forms.DataGridViewCellStyle;
using DataGridViewColumn = System.Windows.Forms.DataGridViewColumn;
using DataGridViewComboBoxCell = System.Windows.Forms.DataGridViewComboBoxCell;
using DataGridViewComboBoxColumn = System.Windows.Forms.DataGridViewComboBoxColumn;
using DataGridViewElementStates = System.Windows.Forms.DataGridViewElementStates;
using DataGridViewRow = System.Windows.Forms.DataGridViewRow;
using DataGridViewTextBoxCell = System.Windows.Forms.DataGridViewTextBoxCell;
using DataGridViewTextBoxEditingControl = System.Windows.Forms.DataGridViewTextBoxEditingControl;
using WelraTro.Reporting;
using WelraTro.Toolkit;
using WelraTro.Toolkit.Forms;
using WelraTro.Reporting.Shared;
using WelraTro.ReportDesigner;

namespace WelraTro.Controls
{
	public class ModuleTreeSelectedNodeChangedEventArgs : SelectedNodeChangedEventArgs
	{
		public ModuleTreeSelectedNodeChangedEventArgs() : base() { }
		public ModuleTreeSelectedNodeChangedEventArgs(ItemNode node) : base(node) { }
	}

	public class ModuleTreeNodeDoubleClickedEventArgs : EventArgs
    {
		public ItemNode Node { get; set; }

		public ModuleTreeNodeDoubleClickedEventArgs() { }
		public ModuleTreeNodeDoubleClickedEventArgs(ItemNode node)
    {
			Node = node;
		}
    }

	public class ManageDrillTosClickedEventArgs : EventArgs
	{
		public ItemNode Node { get; set; }
		public EditType EditType { get; set; }

		public ManageDrillTosClickedEventArgs() { }
		public ManageDrillTosClickedEventArgs(ItemNode node, EditType editType)
		{
			Node = node;
			EditType = editType;
		}
	}

	/// <summary>
	/// Module tree images: container types (Module, Dimension, FactSet) use 1 collapsed and 0
	/// expanded; other nodes use 4 for foreign-key attributes, 2 for leaves and 3 for nodes with
	/// children.
	/// </summary>
	class SimpleModuleTreeUIHelper : ITreeControlUIHelper
    {
		public static readonly SimpleModuleTreeUIHelper Instance = new SimpleModuleTreeUIHelper();

		/// <summary>
		/// Optional inclusion test, where null includes every node. It lives on the shared
		/// Instance, so setting it affects every tree that uses this helper.
		/// </summary>
		internal Predicate<ModuleNode> Filter { get; set; }

		public int GetCollapsedImageIndex(ItemNode item, TreeNode node)
		{
			var m = item as ModuleNode;
			var type = m.Info.Type;
			if (type == ModuleInfoType.Module || type == ModuleInfoType.Dimension || type == ModuleInfoType.FactSet)
				return 1;
			if (m.Info.AttributeType == ModuleAttributeType.ForeignKey)
				return 4;
			if (!m.HasChildren)
				return 2;
			return 3;
		}

		/// <summary>
		/// Only container types get a separate expanded image. Other nodes reuse the collapsed
		/// index, so a foreign-key attribute returns 4 in both states.
		/// </summary>
		public int GetExpandedImageIndex(ItemNode item, TreeNode node)
		{
			var type = (item as ModuleNode).Info.Type;
			if (type == ModuleInfoType.Module || type == ModuleInfoType.Dimension || type == ModuleInfoType.FactSet)
				return 0;
			return GetCollapsedImageIndex(item, node);
		}

		public bool IncludeItem(ItemNode item)
		{
			if (Filter == null) return true;
			return Filter((ModuleNode)item);
		}
	}

	/// <summary>
	/// KPI tree images: an invalid KpiNode returns 3 in either state, and this check runs before
	/// the KpiSetNode check. A KpiSetNode uses 1 collapsed and 0 expanded, anything else uses 2,
	/// and every item is included.
	/// </summary>
	class KpiTreeUIHelper : ITreeControlUIHelper
	{
		public static readonly KpiTreeUIHelper Instance = new KpiTreeUIHelper();

		public int GetCollapsedImageIndex(ItemNode item, TreeNode node)
		{
			var module = item as KpiNode;
			if (module != null)
			{
				if (!module.IsValid)
					return 3;
			}
			if (item is KpiSetNode)
				return 1;
			return 2;
		}

		public int GetExpandedImageIndex(ItemNode item, TreeNode node)
		{
			var module = item as KpiNode;
			if (module != null)
			{
				if (!module.IsValid)
					return 3;
			}
			if (item is KpiSetNode)
				return 0;
			return 2;
		}

		public bool IncludeItem(ItemNode item)
		{
			return true;
		}
	}
}
