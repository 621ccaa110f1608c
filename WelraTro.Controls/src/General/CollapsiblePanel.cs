/*
 * Supplies small WinForms building blocks: a panel whose caption bar collapses it to the caption,
 * a designer for that panel, a ListView column comparer, a control that reports drag gestures and
 * a button with a drop-down menu. CollapsiblePanel keeps caption text and collapse state on its
 * DividerLabel; when the divider reports a change, the content panel is hidden or shown and
 * CollapsedChanged is raised again. The panel records its expanded height from size changes so
 * GetPreferredSize can return it when expanded and the caption height when collapsed.
 * GradientButton opens its context menu below itself on mouse down, and picking an item copies
 * that item's text onto the button.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Windows.Forms.Design;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Design;
using System.Linq;

namespace WelraTro.Controls.General
{
	/// <summary>
	/// Panel with caption bar that can be collapsed to its title.
	/// </summary>
	[Designer(typeof(WelraTro.Controls.General.CollapsiblePanelDesigner))]
    public class CollapsiblePanel : UserControl
    {
		/// <summary>
		/// Height reported by GetPreferredSize when expanded; only manual resizes update it, see
		/// OnSizeChanged.
		/// </summary>
		private int m_originalHeight = 0;
		private System.ComponentModel.IContainer components;
		protected DividerLabel m_divider;
		protected Panel m_panel;

		#region PublicProperties
		[Browsable(true)]
		[Bindable(true)]
		[EditorBrowsable(EditorBrowsableState.Always)]
		[Description("Caption text.")]
		[Category("Appearance")]
		[DefaultValue("CollapsiblePanel")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public override string Text
		{
			// Caption text lives on the divider, so Text reads and writes it there.
			get { return m_divider.Text; }
			set { m_divider.Text = value; }
		}
		[Description("Set collapse state.")]
		[Category("Appearance")]
		[DefaultValue(false)]
		public bool Collapsed
		{
			// State is owned by the divider; the content panel's visibility follows through the
			// divider's CollapsedChanged handler below.
			get { return m_divider.Collapsed; }
			set { m_divider.Collapsed = value; }
		}
		protected bool Collapsible
		{
			get { return m_divider.Collapsible; }
			set { m_divider.Collapsible = value; }
		}

		/// <summary>
		/// Content serialization lets the designer persist controls placed inside the panel.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Panel ContentPanel
		{
			get { return m_panel; }
		}
		#endregion

		#region IIS
		public event EventHandler CollapsedChanged;
		#endregion

		#region Constructors
		public CollapsiblePanel()
		{
			InitializeComponent();
		}
		#endregion

		#region PublicMethods
		public void Clear()
		{
			ContentPanel.Controls.Clear();
		}

		public void AddControl(Control ctl)
		{
			ContentPanel.Controls.Add(ctl);
		}

		public void RemoveControl(Control ctl)
		{
			ContentPanel.Controls.Remove(ctl);
		}
		public void RemoveControls<T>() where T : Control
		{
			// ToArray takes a snapshot first, since removing from Controls while enumerating it
			// would disturb the enumeration.
			foreach (var ctl in ContentPanel.Controls.OfType<T>().ToArray())
				RemoveControl(ctl);
		}

		/// <summary>
		/// Bottom edge of the lowest child; children at Top 0 height 20 and Top 30 height 15 give
		/// 45, and an empty panel gives 0.
		/// </summary>
		public int ContentHeight
		{
			get
			{
				int maxheight = 0;
				foreach (Control ctl in ContentPanel.Controls)
				{
					if (ctl.Height + ctl.Top > maxheight)
						maxheight = ctl.Height + ctl.Top;
				}
				return maxheight;
			}
		}

		public override Size GetPreferredSize(Size proposedSize)
		{
			// Expanded uses the recorded height; collapsed uses the divider's height, so an
			// auto-sized parent layout shrinks the control to its caption.
			if (!this.Collapsed)
				return new Size(this.Width, m_originalHeight);
             return new Size(this.Width, m_divider.Height);
		}

		#endregion

		#region Protectedmethods
		protected override void OnSizeChanged(EventArgs e)
		{
			// While AutoSize drives the height it is not a height the user chose, so it is not
			// recorded as the expanded height.
			if (!AutoSize)
				m_originalHeight = this.Height;
			base.OnSizeChanged(e);
		}
		#endregion

		#region PrivateEventHandlers
		private void m_divider_CollapsedChanged(object sender, EventArgs e)
		{
			// Content is visible exactly when not collapsed, and the event is raised after the
			// change so handlers see the new layout.
			m_panel.Visible = !m_divider.Collapsed;
			if (CollapsedChanged != null)
				CollapsedChanged(this, EventArgs.Empty);
		}
		#endregion
		#region IDisposable Members

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Component Designer generated code
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CollapsiblePanel));
			this.m_divider = new WelraTro.Controls.DividerLabel();
			this.m_panel = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// m_divider
			// 
			this.m_divider.Border = false;
			this.m_divider.Collapsible = true;
			resources.ApplyResources(this.m_divider, "m_divider");
			this.m_divider.ForeColor = System.Drawing.SystemColors.ControlText;
			this.m_divider.Name = "m_divider";
			this.m_divider.SelectOnClick = false;
			this.m_divider.TabStop = true;
			this.m_divider.CollapsedChanged += new System.EventHandler(this.m_divider_CollapsedChanged);
			// 
			// m_panel
			// 
			resources.ApplyResources(this.m_panel, "m_panel");
			this.m_panel.Name = "m_panel";
			// 
			// CollapsiblePanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.m_panel);
			this.Controls.Add(this.m_divider);
			this.Name = "CollapsiblePanel";
			this.ResumeLayout(false);
		}
		#endregion
	}

	#region CollapsiblePanelDesigner
	internal class CollapsiblePanelDesigner : ParentControlDesigner
	{
		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			CollapsiblePanel panel = (CollapsiblePanel)component;
			// Exposes the content panel as a design-time child, so controls dropped in the
			// designer land inside it rather than on the caption.
			EnableDesignMode(panel.ContentPanel, "ContentPanel");
		}
	}
	#endregion

	#region ListViewColumnSorter
	/// <summary>
	/// Orders ListViewItem objects by the text of one sub-item, ignoring case; both items must have
	/// a sub-item at the sort column.
	/// </summary>
	internal class ListViewColumnSorter : System.Collections.IComparer
	{
		#region FIELDS
		private System.Collections.IComparer m_comparer = new System.Collections.CaseInsensitiveComparer();
		private int m_sortColumn = 0;
		private SortOrder m_order = SortOrder.None;
		#endregion

		#region IComparer Members
		public int Compare(object x, object y) // IComparer Member
		{
			ListViewItem lItemX = (ListViewItem)x,
				lItemY = (ListViewItem)y;
			int result = m_comparer.Compare(
				lItemX.SubItems[m_sortColumn].Text,
				lItemY.SubItems[m_sortColumn].Text);
			// Reverse the sort order if necessary...
			if (m_order == SortOrder.Ascending) return result;
			else if (m_order == SortOrder.Descending) return -result;
			else return 0;
		} // end Compare method
		#endregion

		#region PublicMethods
		// ***
		// Toggle the sort column / sort order:
		// ***
		internal void Toggle(int colIndex)
		{
			// Same column flips the order, with None becoming Ascending; a new column starts
			// ascending, so Toggle(2) twice from column 0 gives column 2 descending.
			if (colIndex == m_sortColumn)
				m_order = m_order == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending;
			else
			{
				m_sortColumn = colIndex;
				m_order = SortOrder.Ascending;
			} // end else
		} // end Toggle method
		#endregion
	} // end ListViewColumnSorter class
	#endregion

	#region DraggableControl

	/// <summary>
	/// Raises StartDrag on each mouse move between a left-button press on the control and its
	/// release.
	/// </summary>
	public class DraggableControl : UserControl
	{
		#region IIS
		public event EventHandler StartDrag;

		public DraggableControl()
		{
			this.MouseUp += (s, e) =>
			{
				_drag = false;
			};

			this.MouseMove += (s, e) =>
			{
				// Also ends the drag when a move arrives without the left button held.
				if (e.Button != MouseButtons.Left)
					_drag = false;

				if (_drag)
					if (StartDrag != null)
						StartDrag(this, EventArgs.Empty);
			};

			this.MouseDown += (s, e) =>
			{
				if (e.Button == MouseButtons.Left)
				{
					_drag = true;
					_x = e.X;
					_y = e.Y;
				}
			};
		}
		#endregion

		private bool _drag = false;
		private int _x;
		private int _y;

		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// DraggableControl
			// 
			this.DoubleBuffered = true;
			this.Name = "DraggableControl";
			this.ResumeLayout(false);

		}
	}
	#endregion

	#region GradientButton
	[System.ComponentModel.DefaultEvent("Click")]
	public partial class GradientButton : UserControl
	{
		/// <summary>
		/// MiddleLeft puts the label 6 pixels inside the left padding; any other value centres it.
		/// </summary>
		private ContentAlignment m_textAlign = ContentAlignment.MiddleLeft;
		#region Constructors
		public GradientButton()
		{
			InitializeComponent();

			// This drop-down icon is shown or hidden by the ContextMenuStrip setter.
			m_icon.Image = WelraTro.Framework.Resources.DropDown;
			m_panel.BackgroundGradient = Styles.BlueGradient;
			this.Cursor = WelraTro.Toolkit.Forms.UIHelper.HandCursor;
		}
		#endregion

		#region Public methods

		/// <summary>
		/// Acts as if the item had been clicked in the menu, copying its text onto the button.
		/// </summary>
		public void SelectItem(ToolStripItem item)
		{
			ContextMenuStrip_ItemClicked(this.ContextMenuStrip, new ToolStripItemClickedEventArgs(item));
		}
		#endregion

		#region PublicProperties
		[Browsable(true)]
		[Bindable(true)]
		[EditorBrowsable(EditorBrowsableState.Always)]
		[Description("Button text.")]
		[Category("Appearance")]
		[DefaultValue("GradientButton")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public override string Text
		{
			get { return m_text.Text; }
			// Label size follows its text, so it is placed again.
			set { m_text.Text = value; PositionLabel(); }
		}
		[DefaultValue(ContentAlignment.MiddleLeft)]
		public ContentAlignment TextAlign
		{
			get { return m_textAlign; }
			set { m_textAlign = value; PositionLabel(); }
		}
		[DefaultValue(null)]
		public Image Image
		{
			get { return m_text.Image; }
			set { m_text.Image = value; PositionLabel(); Invalidate(); }
		}
		[DefaultValue(0)]
		public int ImageSpacing
		{
			get { return m_text.ImageSpacing; }
			set { m_text.ImageSpacing = value; }
		}
		#endregion

		#region Overrides
		public override ContextMenuStrip ContextMenuStrip
		{
			get { return base.ContextMenuStrip; }
			set
			{
				// Handlers come off the old menu before going onto the new one, so a replaced menu
				// no longer drives this button; null only detaches and hides the icon.
				if (base.ContextMenuStrip != null)
				{
					base.ContextMenuStrip.Opening -= new System.ComponentModel.CancelEventHandler(ContextMenuStrip_Opening);
					base.ContextMenuStrip.Closing -= new ToolStripDropDownClosingEventHandler(ContextMenuStrip_Closing);
					base.ContextMenuStrip.ItemClicked -= new ToolStripItemClickedEventHandler(ContextMenuStrip_ItemClicked);
					m_text.MouseDown -= new MouseEventHandler(m_panel_MouseDown);
					m_icon.Visible = false;
				}
				if (value != null)
				{
					value.Opening += new System.ComponentModel.CancelEventHandler(ContextMenuStrip_Opening);
					value.Closing += new ToolStripDropDownClosingEventHandler(ContextMenuStrip_Closing);
					value.ItemClicked += new ToolStripItemClickedEventHandler(ContextMenuStrip_ItemClicked);
					m_text.MouseDown += new MouseEventHandler(m_panel_MouseDown);
					m_icon.Visible = true;
				}
				base.ContextMenuStrip = value;
			}
		}
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override Cursor Cursor
		{
			get { return base.Cursor; }
			set { base.Cursor = value; }
		}

		protected override void InitLayout()
		{
			base.InitLayout();
			// Forwards the label's text changes, including menu picks, to this control's
			// TextChanged subscribers.
			m_text.TextChanged += new EventHandler(m_text_TextChanged);
		}

		#endregion

		#region PrivateEventHandlers

		void m_text_TextChanged(object sender, EventArgs e)
		{
			this.OnTextChanged(EventArgs.Empty);
		}
		private void GradientButton_Resize(object sender, EventArgs e)
		{
			PositionLabel();
		}
		private void ContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Keeps the panel drawn as selected while the menu is open; Closing clears it.
			m_panel.SelectOnClick = true;
			m_panel.Selected = true;
		}
		void ContextMenuStrip_Closing(object sender, ToolStripDropDownClosingEventArgs e)
		{
			m_panel.SelectOnClick = false;
			m_panel.Selected = false;
		}
		void ContextMenuStrip_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{
			m_text.Text = e.ClickedItem.Text;
			PositionLabel();
		}

		private void m_panel_MouseDown(object sender, MouseEventArgs e)
		{
			// Opens under the bottom-left corner of the button, growing right.
			if (ContextMenuStrip != null)
				ContextMenuStrip.Show(this, new Point(0, this.Height), ToolStripDropDownDirection.BelowRight);
		}

		private void m_panel_Click(object sender, EventArgs e)
		{
			OnClick(e);
		}
		#endregion
		#region PrivateMethods
		/// <summary>
		/// With MiddleLeft, Padding.Left 2, height 24 and label height 14 the label sits at (8, 5);
		/// centred, width 100, label width 70 and horizontal padding 4 give x 13.
		/// </summary>
		private void PositionLabel()
		{
			Size imagesize = m_text.GetPreferredSize(ClientSize);
			if (TextAlign == ContentAlignment.MiddleLeft)
			{
				m_text.Location = new Point(this.Padding.Left + 6, (this.Height - imagesize.Height) / 2);
			}
			else
			{
				m_text.Location = new Point((this.Width - imagesize.Width - this.Padding.Horizontal) / 2, (this.Height - imagesize.Height) / 2);
			}
		}
		#endregion
		#region IDisposable Members

		/// <summary>
		/// Releases the designer's component container before the base control.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion
	}
	#endregion
}
