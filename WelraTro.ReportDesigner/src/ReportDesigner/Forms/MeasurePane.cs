/*
 * Holds at most one measure for a report definition, shown as a single filter control inside a
 * group box. RefreshList(string) stores the measure name and then calls the inherited RefreshList.
 * Populate looks that name up in the metadata and feeds it into Drop. Drop replaces any existing
 * control, records the measure's unique name and raises MeasureChanged. Deleting the control
 * clears Measure and raises MeasureChanged with null. Dragged items are accepted only when they
 * are measures.
 */
using System;
using System.Windows.Forms;
using Infragistics.Win;
using WelraTro.Framework;
using WelraTro.Reporting;
using WelraTro.ReportPlayer;
using WelraTro.Reporting.Rql;
using WelraTro.ReportDesigner.Shared;
using System.ComponentModel;
using System.Drawing;

namespace WelraTro.ReportDesigner.Forms
{
	public class MeasurePane : DropPane
	{
		public MeasurePane() : base(null)
		{
			InitializeComponent();
		}

		/// <summary>
		/// Forwards to the group box header, so the designer edits the visible caption.
		/// </summary>
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public override string Text { get => _ultraGroup.Text; set => _ultraGroup.Text = value; }

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string Measure { get; protected set; }

		/// <summary>
		/// The measure name is stored before the refresh so that Populate can read it.
		/// </summary>
		internal void RefreshList(string measure)
		{
			Measure = measure;
			RefreshList();
		}

		protected override void Populate()
		{
			// With no measure set, the pane is left as it is.
			if (Measure == null)
			{
				return;
			}

			ModuleInfo info = Env.GetMeta().GetModuleInfo(Measure);

			// An unknown measure still gets a placeholder control so it stays visible and can be
			// removed.
			if (info == null)
			{
				// invalid measure
				info = new ModuleInfo
				{
					DisplayName = "<invalid>",
					Name = Measure
				};
			}

			Drop(info);
		}

		protected override void Drag(ModuleInfo info, DragEventArgs e)
		{
			e.Effect = info.IsMeasure ? DragDropEffects.Copy : DragDropEffects.None;
		}

		protected override void Drop(ModuleInfo info)
		{
			// Removing existing controls keeps the pane at one measure.
			if (_contentPanel.Controls.Count != 0)
			{
				RemoveControls();
			}

			ModuleInfo dimInfo = Env.GetMeta().GetModuleInfo(info.DimensionName);
			var ctl = new AttributeFilterControl(info.UniqueName)
			{
				Label = (dimInfo == null ? "" : dimInfo.GetDisplayName() + " ") + info.GetDisplayName(),
				ToolTip = info.UniqueName,
				Icon =
				{
					Image = Resources.currency_dollar
				}
			};

			Measure = info.UniqueName;
			// Listeners are notified before the new control is added.
			OnMeasureChanged(Measure);
			AddControl(ctl);
		}

		protected override bool Delete(FilterControl ctl)
		{
			Measure = null;
			OnMeasureChanged(null);

			return true;
		}

		#region Events

		public event EventHandler<MeasureChangedEventArgs> MeasureChanged;

		private void OnMeasureChanged(string measure)
		{
			MeasureChanged?.Invoke(this, new MeasureChangedEventArgs(measure));
		}
		#endregion
		#region Designer generated code
		private System.ComponentModel.IContainer components;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
			((System.ComponentModel.ISupportInitialize)(this._ultraGroup)).BeginInit();
			this.SuspendLayout();
			// 
			// _ultraGroup
			// 
			this._ultraGroup.BorderStyle = Infragistics.Win.Misc.GroupBoxBorderStyle.SemiFlat;
			appearance1.FontData.SizeInPoints = 10F;
			appearance1.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this._ultraGroup.HeaderAppearance = appearance1;
			this._ultraGroup.Text = "Measure";
			this._ultraGroup.ViewStyle = Infragistics.Win.Misc.GroupBoxViewStyle.Office2003;
			// 
			// MeasurePane
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Margin = new System.Windows.Forms.Padding(6, 8, 6, 8);
			this.Name = "MeasurePane";
			((System.ComponentModel.ISupportInitialize)(this._ultraGroup)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion
	}

	public class MeasureChangedEventArgs : EventArgs
	{
		public string Measure { get; }

		public MeasureChangedEventArgs(string measure)
		{
			Measure = measure;
		}
	}
}
