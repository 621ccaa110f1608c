namespace WelraTro.ReportDesigner.Forms
{
    partial class CellReferenceDialog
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CellReferenceDialog));
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            this.txtCellRef = new System.Windows.Forms.TextBox();
            this.btnSetRange = new Infragistics.Win.Misc.UltraButton();
            this.chkAbsolute = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // txtCellRef
            // 
            resources.ApplyResources(this.txtCellRef, "txtCellRef");
            this.txtCellRef.Name = "txtCellRef";
            // 
            // btnSetRange
            // 
            resources.ApplyResources(this.btnSetRange, "btnSetRange");
            appearance1.ImageHAlign = Infragistics.Win.HAlign.Center;
            appearance1.ImageVAlign = Infragistics.Win.VAlign.Middle;
            resources.ApplyResources(appearance1, "appearance1");
            resources.ApplyResources(appearance1.FontData, "appearance1.FontData");
            appearance1.ForceApplyResources = "FontData|";
            this.btnSetRange.Appearance = appearance1;
            this.btnSetRange.Name = "btnSetRange";
            this.btnSetRange.Click += new System.EventHandler(this.btnSetRange_Click);
            // 
            // chkAbsolute
            // 
            resources.ApplyResources(this.chkAbsolute, "chkAbsolute");
            this.chkAbsolute.Name = "chkAbsolute";
            this.chkAbsolute.UseVisualStyleBackColor = true;
            this.chkAbsolute.Click += new System.EventHandler(this.chkAbsolute_Click);
            // 
            // CellReferenceDialog
            // 
            this.AcceptButton = this.btnSetRange;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.chkAbsolute);
            this.Controls.Add(this.btnSetRange);
            this.Controls.Add(this.txtCellRef);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CellReferenceDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox txtCellRef;
        private Infragistics.Win.Misc.UltraButton btnSetRange;
        private System.Windows.Forms.CheckBox chkAbsolute;
    }
}
