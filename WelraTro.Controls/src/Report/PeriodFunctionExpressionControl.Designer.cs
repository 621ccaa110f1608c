namespace WelraTro.Controls.Report
{
	partial class PeriodFunctionExpressionControl
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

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

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PeriodFunctionExpressionControl));
			Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
			this.FunctionsList = new System.Windows.Forms.ComboBox();
			this.DeleteButton = new Infragistics.Win.Misc.UltraButton();
			this.Label = new Infragistics.Win.Misc.UltraLabel();
			this.ToolTip = new System.Windows.Forms.ToolTip(this.components);
			this.ParametersList = new System.Windows.Forms.ComboBox();
			this._headerIcon = new System.Windows.Forms.PictureBox();
			this.ultraLabel1 = new Infragistics.Win.Misc.UltraLabel();
			Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
			((System.ComponentModel.ISupportInitialize)(this._headerIcon)).BeginInit();
			this.SuspendLayout();
			// 
			// FunctionsList
			// 
			resources.ApplyResources(this.FunctionsList, "FunctionsList");
			this.FunctionsList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.FunctionsList.FormattingEnabled = true;
			this.FunctionsList.Name = "FunctionsList";
			// 
			// DeleteButton
			// 
			resources.ApplyResources(this.DeleteButton, "DeleteButton");
			appearance1.ImageHAlign = Infragistics.Win.HAlign.Center;
			resources.ApplyResources(appearance1.FontData, "appearance1.FontData");
			resources.ApplyResources(appearance1, "appearance1");
			appearance1.ForceApplyResources = "FontData|";
			this.DeleteButton.Appearance = appearance1;
			this.DeleteButton.Name = "DeleteButton";
			this.DeleteButton.ShowFocusRect = false;
			this.DeleteButton.ShowOutline = false;
			// 
			// Label
			// 
			appearance2.TextTrimming = Infragistics.Win.TextTrimming.Word;
			resources.ApplyResources(appearance2, "appearance2");
			resources.ApplyResources(appearance2.FontData, "appearance2.FontData");
			appearance2.ForceApplyResources = "FontData|";
			this.Label.Appearance = appearance2;
			resources.ApplyResources(this.Label, "Label");
			this.Label.Name = "Label";
			this.Label.WrapText = false;
			// 
			// ParametersList
			// 
			resources.ApplyResources(this.ParametersList, "ParametersList");
			this.ParametersList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ParametersList.FormattingEnabled = true;
			this.ParametersList.Name = "ParametersList";
			// 
			// _headerIcon
			// 
			resources.ApplyResources(this._headerIcon, "_headerIcon");
			this._headerIcon.Name = "_headerIcon";
			this._headerIcon.TabStop = false;
			// 
			// ultraLabel1
			// 
			appearance3.TextTrimming = Infragistics.Win.TextTrimming.Word;
			resources.ApplyResources(appearance3, "appearance3");
			resources.ApplyResources(appearance3.FontData, "appearance3.FontData");
			appearance3.ForceApplyResources = "FontData|";
			this.ultraLabel1.Appearance = appearance3;
			resources.ApplyResources(this.ultraLabel1, "ultraLabel1");
			this.ultraLabel1.Name = "ultraLabel1";
			this.ultraLabel1.WrapText = false;
			// 
			// PeriodFunctionExpressionControl
			// 
			this.AllowDrop = true;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.ultraLabel1);
			this.Controls.Add(this._headerIcon);
			this.Controls.Add(this.ParametersList);
			this.Controls.Add(this.Label);
			this.Controls.Add(this.DeleteButton);
			this.Controls.Add(this.FunctionsList);
			this.Name = "PeriodFunctionExpressionControl";
			this.DragDrop += new System.Windows.Forms.DragEventHandler(this.PeriodFunctionExpressionControl_DragDrop);
			this.DragOver += new System.Windows.Forms.DragEventHandler(this.PeriodFunctionExpressionControl_DragOver);
			((System.ComponentModel.ISupportInitialize)(this._headerIcon)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.ComboBox FunctionsList;
		public Infragistics.Win.Misc.UltraButton DeleteButton;
		private Infragistics.Win.Misc.UltraLabel Label;
		private System.Windows.Forms.ToolTip ToolTip;
		private System.Windows.Forms.ComboBox ParametersList;
		private System.Windows.Forms.PictureBox _headerIcon;
		private Infragistics.Win.Misc.UltraLabel ultraLabel1;
	}
}
