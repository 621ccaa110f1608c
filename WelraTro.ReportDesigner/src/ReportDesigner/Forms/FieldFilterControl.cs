/*
 * A row control for one result field that shows its label, an aggregation choice and a sort-order
 * button, plus Up and Down buttons for reordering. The sort order lives in EditButton.Tag, which
 * FieldsPane binds to the field's Sorting. On Load and after each EditButton click, UpdateUI sets
 * the icon and tooltip from that value. The Up and Down buttons only get their images here;
 * FieldsPane attaches their click handlers and enables or disables them.
 */
using System;
using System.Windows.Forms;

using WelraTro.Reporting;
using WelraTro.Reporting.Rql;
using Infragistics.Win.Misc;

using static WelraTro.Framework.Resources;

namespace WelraTro.ReportDesigner.Forms
{
	public class FieldFilterControl : WelraTro.ReportDesigner.Forms.FilterControl
	{
		private System.ComponentModel.IContainer components;

		public FieldFilterControl(string uniqueName)
		{
			InitializeComponent();

			this.UpButton.Appearance.Image = Img_arrow_up_blue_16;
			this.DownButton.Appearance.Image = Img_arrow_down_blue_16;

			// This must come after InitializeComponent, which sets Name to "FieldFilterControl";
			// FieldsPane later uses this name to find the field's column.
			Name = uniqueName;

			// This is a placeholder icon until Load calls UpdateUI with the bound sort value.
			EditButton.Appearance.Image = Img_sort_none_16;
			var aggs = Toolkit.Localizer.LocalizeEnum(new Enum[] {
				RqlAggregation.None,
				RqlAggregation.Sum,
				RqlAggregation.Average,
				RqlAggregation.Min,
				RqlAggregation.Max,
				RqlAggregation.Count,
				RqlAggregation.CountDistinct });
			// The "Value" member is what the SelectedValue binding in FieldsPane writes into the
			// aggregation.
			Aggregation.DataSource = aggs;
			Aggregation.DisplayMember = "Name";
			Aggregation.ValueMember = "Value";
		}

		private RqlSorting Sorting
		{
			get
			{
				// Tag must hold an RqlSorting, normally filled by the binding, before Load calls
				// UpdateUI.
				return (RqlSorting)EditButton.Tag;
			}
			set
			{
				EditButton.Tag = value;
				// Setting Tag does not push the value through the "Tag" binding that FieldsPane
				// adds, so WriteValue copies it into the bound Sorting now. That binding must
				// exist before this setter runs.
				EditButton.DataBindings["Tag"].WriteValue();
			}
		}

		private void GropingSortingControl_Load(object sender, System.EventArgs e)
		{
			UpdateUI();
		}

		private void EditButton_Click(object sender, System.EventArgs e)
		{
			// Steps through the first three RqlSorting values and wraps around: 0 → 1, 1 → 2, 2 →
			// 0.
			Sorting = (RqlSorting)(((int)Sorting + 1) % 3);
			UpdateUI();
		}

		/// <summary>
		/// A Sorting value outside the three cases keeps the previous icon, and its tooltip falls
		/// through to SortDescending.
		/// </summary>
		private void UpdateUI()
		{
			switch (Sorting)
			{
				case RqlSorting.Ascending:
					EditButton.Appearance.Image = Img_sort_ascending_16;
					break;

				case RqlSorting.Descending:
					EditButton.Appearance.Image = Img_sort_descending_16;
					break;

				case RqlSorting.None:
					EditButton.Appearance.Image = Img_sort_none_16;
					break;
			}
			m_toolTip.SetToolTip(EditButton, Sorting == RqlSorting.None ? SortNone :
				Sorting == RqlSorting.Ascending ? SortAscending : SortDescending);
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FieldFilterControl));
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            this.Aggregation = new System.Windows.Forms.ComboBox();
            this.UpButton = new Infragistics.Win.Misc.UltraButton();
            this.DownButton = new Infragistics.Win.Misc.UltraButton();
            this.SuspendLayout();
            // 
            // EditButton
            // 
            resources.ApplyResources(this.EditButton, "EditButton");
            this.m_toolTip.SetToolTip(this.EditButton, resources.GetString("EditButton.ToolTip"));
            this.EditButton.Click += new System.EventHandler(this.EditButton_Click);
            // 
            // DeleteButton
            // 
            resources.ApplyResources(this.DeleteButton, "DeleteButton");
            this.m_toolTip.SetToolTip(this.DeleteButton, resources.GetString("DeleteButton.ToolTip"));
            // 
            // m_label
            // 
            resources.ApplyResources(this.m_label, "m_label");
            this.m_label.AutoEllipsis = true;
            // 
            // Filter
            // 
            resources.ApplyResources(this.Filter, "Filter");
            // 
            // Aggregation
            // 
            resources.ApplyResources(this.Aggregation, "Aggregation");
            this.Aggregation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.Aggregation.FormattingEnabled = true;
            this.Aggregation.Name = "Aggregation";
            this.m_toolTip.SetToolTip(this.Aggregation, resources.GetString("Aggregation.ToolTip"));
            // 
            // UpButton
            // 
            appearance2.ImageHAlign = Infragistics.Win.HAlign.Center;
            resources.ApplyResources(appearance2.FontData, "appearance2.FontData");
            resources.ApplyResources(appearance2, "appearance2");
            appearance2.ForceApplyResources = "FontData|";
            this.UpButton.Appearance = appearance2;
            resources.ApplyResources(this.UpButton, "UpButton");
            this.UpButton.Name = "UpButton";
            this.UpButton.ShowFocusRect = false;
            this.UpButton.ShowOutline = false;
            this.m_toolTip.SetToolTip(this.UpButton, resources.GetString("UpButton.ToolTip"));
            // 
            // DownButton
            // 
            appearance1.ImageHAlign = Infragistics.Win.HAlign.Center;
            resources.ApplyResources(appearance1.FontData, "appearance1.FontData");
            resources.ApplyResources(appearance1, "appearance1");
            appearance1.ForceApplyResources = "FontData|";
            this.DownButton.Appearance = appearance1;
            resources.ApplyResources(this.DownButton, "DownButton");
            this.DownButton.Name = "DownButton";
            this.DownButton.ShowFocusRect = false;
            this.DownButton.ShowOutline = false;
            this.m_toolTip.SetToolTip(this.DownButton, resources.GetString("DownButton.ToolTip"));
            // 
            // FieldFilterControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.DownButton);
            this.Controls.Add(this.Aggregation);
            this.Controls.Add(this.UpButton);
            this.Name = "FieldFilterControl";
            this.Load += new System.EventHandler(this.GropingSortingControl_Load);
            this.Controls.SetChildIndex(this.UpButton, 0);
            this.Controls.SetChildIndex(this.EditButton, 0);
            this.Controls.SetChildIndex(this.DeleteButton, 0);
            this.Controls.SetChildIndex(this.m_label, 0);
            this.Controls.SetChildIndex(this.Filter, 0);
            this.Controls.SetChildIndex(this.Aggregation, 0);
            this.Controls.SetChildIndex(this.DownButton, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
		/// <summary>
		/// These are public so FieldsPane can bind SelectedValue and hook the Up and Down clicks.
		/// </summary>
		public ComboBox Aggregation;
		public UltraButton UpButton;
		public UltraButton DownButton;
	}
}
