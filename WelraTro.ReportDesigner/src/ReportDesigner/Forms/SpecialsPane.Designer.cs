namespace WelraTro.ReportDesigner.Forms {
    partial class SpecialsPane {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SpecialsPane));
            ((System.ComponentModel.ISupportInitialize)(this._ultraGroup)).BeginInit();
            this.SuspendLayout();
            // 
            // _ultraGroup
            // 
            this._ultraGroup.BorderStyle = Infragistics.Win.Misc.GroupBoxBorderStyle.RectangularSolid;
            resources.ApplyResources(appearance1.FontData, "appearance1.FontData");
            appearance1.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            resources.ApplyResources(appearance1, "appearance1");
            appearance1.ForceApplyResources = "FontData|";
            this._ultraGroup.HeaderAppearance = appearance1;
            this._ultraGroup.HeaderBorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            this._ultraGroup.HeaderPosition = Infragistics.Win.Misc.GroupBoxHeaderPosition.TopOnBorder;
            resources.ApplyResources(this._ultraGroup, "_ultraGroup");
            this._ultraGroup.ViewStyle = Infragistics.Win.Misc.GroupBoxViewStyle.Default;
            // 
            // SpecialsPane
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "SpecialsPane";
            ((System.ComponentModel.ISupportInitialize)(this._ultraGroup)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
