/*
 * Event data carrying the newly selected item, or null when the selection clears.
 */
using System;
using WelraTro.Reporting;

namespace WelraTro.Controls
{
	public class SelectedNodeChangedEventArgs : EventArgs
	{
		public ItemNode Node;

		public SelectedNodeChangedEventArgs()
		{
		}

		public SelectedNodeChangedEventArgs(ItemNode node)
		{
			Node = node;
		}
	}
}
