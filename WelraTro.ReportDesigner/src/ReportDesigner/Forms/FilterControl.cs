/*
 * Provides one labelled row with a filter text box, an edit button and a delete button. Panes hook
 * the public buttons and read the Name. The constructor's name argument replaces the designer
 * name, so panes can find a row by that name.
 */
using System.Windows.Forms;

using Infragistics.Win.Misc;

using static WelraTro.Framework.Resources;

namespace WelraTro.ReportDesigner.Forms
{
	public class FilterControl : UserControl
	{
		private System.ComponentModel.IContainer components;

		public FilterControl()
			: this(null)
		{
		}

		public FilterControl(string name)
		{
			InitializeComponent();

			EditButton.Appearance.Image = Img_view_16;
			DeleteButton.Appearance.Image = Img_cross_16;
			// The parameterless constructor passes null here, leaving the row without a name.
			Name = name;
		}

		public string Label
		{
			get
			{
				return m_label.Text;
			}
			set
			{
				m_label.Text = value;
			}
		}

		public string ToolTip
		{
			get
			{
				// Read from the control itself. The setter writes the same text to the label too,
				// because a ToolTip shows only for the control it is set on.
				return m_toolTip.GetToolTip(this);
			}
			set
			{
				m_toolTip.SetToolTip(this, value);
				m_toolTip.SetToolTip(m_label, value);
			}
		}

		private void Filter_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Enter moves focus to the next control in tab order. Marking the key handled stops
			// the text box from processing it.
			if (e.KeyChar == (char)13 || e.KeyChar == '\r')
			{
				var next = GetNextControl((Control)sender, true);
				if (next != null)
				{
					next.Focus();
				}
				e.Handled = true;
			}
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FilterControl));
			Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
			m_label = new System.Windows.Forms.Label();
			Filter = new System.Windows.Forms.TextBox();
			EditButton = new Infragistics.Win.Misc.UltraButton();
			DeleteButton = new Infragistics.Win.Misc.UltraButton();
			m_toolTip = new System.Windows.Forms.ToolTip(components);
			SuspendLayout();
			// 
			// m_label
			// 
			resources.ApplyResources(m_label, "m_label");
			m_label.Name = "m_label";
			// 
			// Filter
			// 
			resources.ApplyResources(Filter, "Filter");
			Filter.Name = "Filter";
			Filter.KeyPress += new System.Windows.Forms.KeyPressEventHandler(Filter_KeyPress);
			// 
			// EditButton
			// 
			resources.ApplyResources(EditButton, "EditButton");
			appearance1.ImageHAlign = Infragistics.Win.HAlign.Center;
			resources.ApplyResources(appearance1.FontData, "appearance1.FontData");
			resources.ApplyResources(appearance1, "appearance1");
			appearance1.ForceApplyResources = "FontData|";
			EditButton.Appearance = appearance1;
			EditButton.Name = "EditButton";
			EditButton.ShowFocusRect = false;
			EditButton.ShowOutline = false;
			m_toolTip.SetToolTip(EditButton, resources.GetString("EditButton.ToolTip"));
			// 
			// DeleteButton
			// 
			resources.ApplyResources(DeleteButton, "DeleteButton");
			appearance2.ImageHAlign = Infragistics.Win.HAlign.Center;
			resources.ApplyResources(appearance2.FontData, "appearance2.FontData");
			resources.ApplyResources(appearance2, "appearance2");
			appearance2.ForceApplyResources = "FontData|";
			DeleteButton.Appearance = appearance2;
			DeleteButton.Name = "DeleteButton";
			DeleteButton.ShowFocusRect = false;
			DeleteButton.ShowOutline = false;
			m_toolTip.SetToolTip(DeleteButton, resources.GetString("DeleteButton.ToolTip"));
			// 
			// FilterControl
			// 
			resources.ApplyResources(this, "$this");
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			Controls.Add(DeleteButton);
			Controls.Add(EditButton);
			Controls.Add(Filter);
			Controls.Add(m_label);
			DoubleBuffered = true;
			Name = "FilterControl";
			ResumeLayout(false);
			PerformLayout();

		}
		#endregion

		public UltraButton EditButton;
		public UltraButton DeleteButton;
		protected Label m_label;
		public TextBox Filter;
		protected ToolTip m_toolTip;
	}
}
