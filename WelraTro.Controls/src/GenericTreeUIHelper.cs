/*
 * Adapts three optional delegates to ITreeControlUIHelper. Each image-index method uses its own
 * delegate, or falls back to the other one when only that is set, or returns -1 when neither is
 * set. A missing IncludeItem delegate includes every item.
 */
using System;
using System.Windows.Forms;
using WelraTro.Reporting;

namespace WelraTro.Controls
{
	public class GenericTreeUIHelper : ITreeControlUIHelper
	{
		public Func<ItemNode, TreeNode, int> CollapsedIndex { get; set; }
		public Func<ItemNode, TreeNode, int> ExpandedIndex { get; set; }
		public Func<ItemNode, bool> IncludeItem { get; set; }

		int ITreeControlUIHelper.GetCollapsedImageIndex(ItemNode item, TreeNode node)
		{
			return CollapsedIndex != null ? CollapsedIndex(item, node) :
				ExpandedIndex != null ? ((ITreeControlUIHelper)this).GetExpandedImageIndex(item, node) : -1;
		}

		int ITreeControlUIHelper.GetExpandedImageIndex(ItemNode item, TreeNode node)
		{
			return ExpandedIndex != null ? ExpandedIndex(item, node) :
				CollapsedIndex != null ? ((ITreeControlUIHelper)this).GetCollapsedImageIndex(item, node) : -1;
		}

		bool ITreeControlUIHelper.IncludeItem(ItemNode item)
		{
			return IncludeItem == null || IncludeItem(item);
		}
	}
}
