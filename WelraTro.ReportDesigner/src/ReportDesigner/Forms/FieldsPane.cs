/*
 * Shows the result columns of a report definition item as a stack of FieldFilterControl rows in
 * the DropPane panel, one row per column. RefreshList(item) stores the item, and the base refresh
 * clears the panel and calls Populate to rebuild it. Each row's aggregation and sorting are
 * data-bound straight to its ResultAttribute. Up and down clicks reorder the item's columns and
 * then rebuild every row. Dropping a ModuleInfo adds a column, and Delete removes one by its
 * unique name, which is also the row's control Name.
 */
using System.Windows.Forms;

using WelraTro.Reporting;
using WelraTro.Reporting.Rql;
using WelraTro.Reporting.Report.Definition;

using WelraTro.Toolkit;

namespace WelraTro.ReportDesigner.Forms
{
	/// <summary>
	/// Summary description for FieldsPane.
	/// </summary>
	public class FieldsPane : WelraTro.ReportDesigner.Forms.DropPane
	{
		/// <summary>
		/// Set by RefreshList(item). Populate shows nothing while it is null.
		/// </summary>
		private WelraTro.Reporting.Report.Definition.DefinitionItem _item;
		private System.ComponentModel.IContainer components;

		public FieldsPane()
			: base(null)
		{
			InitializeComponent();
			AllowOrdering = true;
		}

		// Specify whether the item is allowed to be deleted
		public bool AllowDelete { get; set; }

		// Specify whether the columns are allowed to be reordered
		public bool AllowOrdering { get; set; }

		internal void RefreshList(WelraTro.Reporting.Report.Definition.DefinitionItem item)
		{
			// The caption is chosen from AllowDrop, so set AllowDrop before calling this.
			_ultraGroup.Text = AllowDrop ? WelraTro.Framework.Resources.FieldsPaneTitle : WelraTro.Framework.Resources.FieldsPaneTitleNoDrop;
			_item = item;
			RefreshList();
		}

		protected override void Populate()
		{
			if (_item == null) return;
			// Rows come from the columns of every selection element, in order.
			foreach (SelectionElement element in _item.SelectionElements)
			{
				foreach (ResultAttribute att in element.Columns)
				{
					var ctl = AddControl(att);

					if (!AllowDelete)
					{
						ctl.DeleteButton.Enabled = false;
					}
					if (!AllowOrdering)
					{
						ctl.UpButton.Enabled = ctl.DownButton.Enabled = false;
					}
				}
			}
			RefreshArrows();
		}

		/// <summary>
		/// With three rows, the first gets only Down enabled, the middle gets both, and the last
		/// gets only Up. The cast assumes every control in the panel is a FieldFilterControl.
		/// </summary>
		private void RefreshArrows()
		{
			if (!AllowOrdering) return;

			var count = _contentPanel.Controls.Count;
			for (var i = 0; i < count; i++)
			{
				var ctl = (FieldFilterControl)_contentPanel.Controls[i];
				ctl.UpButton.Enabled = i > 0;
				ctl.DownButton.Enabled = i < count - 1;
			}
		}

		/// <summary>
		/// The base RemoveControls and DeleteButton_Click have already unhooked Edit and Delete.
		/// This clears the bindings so the row stops writing into its attribute, and unhooks the
		/// handlers added here.
		/// </summary>
		protected override void Unload(FilterControl ctl)
		{
			var control = (FieldFilterControl)ctl;
			control.Aggregation.DataBindings.Clear();
			control.EditButton.DataBindings.Clear();
			control.UpButton.Click -= new System.EventHandler(UpButton_Click);
			control.DownButton.Click -= new System.EventHandler(DownButton_Click);
		}

		private FieldFilterControl AddControl(ResultAttribute att)
		{
			// If no metadata is found, the label falls back to the unique name and the tooltip
			// shows "<invalid>". Tag then stays null, and the base edit handler passes that Tag to
			// Edit.
			ModuleInfo info = Env.GetMeta().GetModuleInfo(att.UniqueName);
			var control = new FieldFilterControl(att.UniqueName)
			{
				Label = info != null ? info.GetDisplayName() : att.UniqueName,
				ToolTip = info != null ? att.UniqueName : "<invalid>",	//att should show technical names
				Tag = info
			};
			// OnPropertyChanged writes a new aggregation to the attribute as soon as it is picked,
			// not on validation.
			control.Aggregation.DataBindings.Add(new Binding("SelectedValue", att, "Aggregation", false, DataSourceUpdateMode.OnPropertyChanged));
			control.EditButton.DataBindings.Add(new Binding("Tag", att, "Sorting", false, DataSourceUpdateMode.OnPropertyChanged));

			control.UpButton.Click += new System.EventHandler(UpButton_Click);
			control.DownButton.Click += new System.EventHandler(DownButton_Click);

			AddControl(control);
			return control;
		}

		private void UpButton_Click(object sender, System.EventArgs e)
		{
			var control = (FieldFilterControl)((Infragistics.Win.Misc.UltraButton)sender).Parent;
			// Rows are matched to columns by control Name, which is the column's unique name.
			var i = _item.SelectionElement.Columns.IndexOf(control.Name);
			ArrayUtils.MoveUp(_item.SelectionElement.Columns, i);
			// Rebuilds all rows so that their order and arrows match the reordered columns.
			RefreshList();
			Env.SetModified(true);
		}

		private void DownButton_Click(object sender, System.EventArgs e)
		{
			var control = (FieldFilterControl)((Infragistics.Win.Misc.UltraButton)sender).Parent;
			var i = _item.SelectionElement.Columns.IndexOf(control.Name);
			ArrayUtils.MoveDown(_item.SelectionElement.Columns, i);
			RefreshList();
			Env.SetModified(true);
		}

		protected override void Drop(ModuleInfo info)
		{
			// The new column is summed when the item is expanded, otherwise not aggregated. It is
			// always sorted ascending.
			var att = Env.ActiveSheetMapping.AddResult(_item.SelectionElement, info, false, _item.Expand ? RqlAggregation.Sum : RqlAggregation.None, RqlSorting.Ascending);
			var ctl = AddControl(att);
			if (!AllowDelete)
			{
				ctl.DeleteButton.Enabled = false;
			}
			if (!AllowOrdering)
			{
				ctl.UpButton.Enabled = ctl.DownButton.Enabled = false;
			}
			RefreshArrows();
		}

		protected override bool Delete(FilterControl ctl)
		{
			// Returning true lets the base handler unhook the row, remove it from the panel and
			// mark the environment modified.
			_item.SelectionElement.Columns.Remove(ctl.Name);
			RefreshArrows();
			return true;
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
			Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FieldsPane));
			((System.ComponentModel.ISupportInitialize)(this._ultraGroup)).BeginInit();
			this.SuspendLayout();
			// 
			// _ultraGroup
			// 
			this._ultraGroup.BorderStyle = Infragistics.Win.Misc.GroupBoxBorderStyle.BoxElement;
			resources.ApplyResources(appearance1.FontData, "appearance1.FontData");
			appearance1.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			resources.ApplyResources(appearance1, "appearance1");
			appearance1.ForceApplyResources = "FontData|";
			this._ultraGroup.HeaderAppearance = appearance1;
			this._ultraGroup.HeaderBorderStyle = Infragistics.Win.UIElementBorderStyle.None;
			this._ultraGroup.HeaderPosition = Infragistics.Win.Misc.GroupBoxHeaderPosition.TopInsideBorder;
			resources.ApplyResources(this._ultraGroup, "_ultraGroup");
			this._ultraGroup.ViewStyle = Infragistics.Win.Misc.GroupBoxViewStyle.Default;
			// 
			// FieldsPane
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "FieldsPane";
			((System.ComponentModel.ISupportInitialize)(this._ultraGroup)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
