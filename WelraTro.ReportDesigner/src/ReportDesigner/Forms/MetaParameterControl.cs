/*
 * Shows one editable row for a meta parameter. The label shows the parameter's display name, and
 * the text editor shows its formula. Tooltips add the dimension-qualified name. Every edit in the
 * editor is written straight back into the MetaParameterItem passed in, so the caller sees changes
 * without any separate save step.
 */
using System;
using System.Windows.Forms;
using WelraTro.Framework;
using WelraTro.Reporting.Report.Definition;
using WelraTro.Reporting.Shared;
using WelraTro.ReportDesigner.Shared;
using System.ComponentModel;
using System.Drawing;

namespace WelraTro.ReportDesigner.Forms
{
	public class MetaParameterControl : UserControl
	{
		/// <summary>
		/// The caller's item is mutated in place by l_formula_ValueChanged.
		/// </summary>
		private readonly MetaParameterItem _parameterItem;

		public MetaParameterControl(string dimensionName, MetaParameterItem parameterItem)
		{
			_parameterItem = parameterItem;
			InitializeComponent();

			// This relies on InitializeComponent having added the editor's only right-hand button,
			// so it must stay after that call.
			l_formula.ButtonsRight[0].Appearance.Image = Resources.Img_view_16;

			l_parameterName.Text = parameterItem.DisplayName;
			l_formula.Text = parameterItem.Formula;

			// For example, display name "Region", dimension "Geo" and name "Region" give the
			// tooltip "Region (Geo.Region)".
			mr_toolTip.SetToolTip(l_parameterName, parameterItem.DisplayName + " (" + dimensionName + "." + parameterItem.Name + ")");
			// A null formula becomes an empty tooltip.
			mr_toolTip.SetToolTip(l_formula, parameterItem.Formula ?? "");
		}

		internal string LookupAttribute => _parameterItem.LookupAttribute;

		private void l_formula_ValueChanged(object sender, EventArgs e)
		{
			// Runs on every value change, including each keystroke, and overwrites the item's
			// formula.
			_parameterItem.Formula = l_formula.Text;
		}

		#region Designer generated code


		private System.ComponentModel.IContainer components;





		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}


		public Label l_parameterName;
		public Infragistics.Win.UltraWinEditors.UltraTextEditor l_formula;
		ToolTip mr_toolTip;

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			Infragistics.Win.UltraWinEditors.EditorButton editorButton2 = new Infragistics.Win.UltraWinEditors.EditorButton();
			this.l_parameterName = new System.Windows.Forms.Label();
			this.l_formula = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
			this.mr_toolTip = new System.Windows.Forms.ToolTip(this.components);
			((System.ComponentModel.ISupportInitialize)(this.l_formula)).BeginInit();
			this.SuspendLayout();
			// 
			// l_parameterName
			// 
			this.l_parameterName.Dock = System.Windows.Forms.DockStyle.Left;
			this.l_parameterName.Location = new System.Drawing.Point(0, 0);
			this.l_parameterName.Name = "l_parameterName";
			this.l_parameterName.Size = new System.Drawing.Size(126, 20);
			this.l_parameterName.TabIndex = 0;
			this.l_parameterName.Text = "Left text";
			this.l_parameterName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// l_formula
			// 
			this.l_formula.AutoSize = false;
			this.l_formula.ButtonsRight.Add(editorButton2);
			this.l_formula.Dock = System.Windows.Forms.DockStyle.Fill;
			this.l_formula.Location = new System.Drawing.Point(126, 0);
			this.l_formula.Name = "l_formula";
			this.l_formula.Size = new System.Drawing.Size(187, 20);
			this.l_formula.TabIndex = 1;
			this.l_formula.ValueChanged += new System.EventHandler(this.l_formula_ValueChanged);
			// 
			// MetaParameterControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.l_formula);
			this.Controls.Add(this.l_parameterName);
			this.Name = "MetaParameterControl";
			this.Size = new System.Drawing.Size(313, 20);
			((System.ComponentModel.ISupportInitialize)(this.l_formula)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
	}




}
