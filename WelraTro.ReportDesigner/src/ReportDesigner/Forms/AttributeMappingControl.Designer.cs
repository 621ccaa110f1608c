namespace WelraTro.ReportDesigner.Forms
{
    partial class AttributeMappingControl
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
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AttributeMappingControl));
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
            this.cmbMapping = new System.Windows.Forms.ComboBox();
            this.LookupButton = new Infragistics.Win.Misc.UltraButton();
            this.DeleteButton = new Infragistics.Win.Misc.UltraButton();
            this.m_toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.lblAttribute = new Infragistics.Win.Misc.UltraLabel();
            this.SuspendLayout();
            // 
            // cmbMapping
            // 
            this.cmbMapping.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbMapping.FormattingEnabled = true;
            this.cmbMapping.Location = new System.Drawing.Point(114, 0);
            this.cmbMapping.Name = "cmbMapping";
            this.cmbMapping.Size = new System.Drawing.Size(133, 21);
            this.cmbMapping.TabIndex = 1;
            this.cmbMapping.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbMapping_KeyPress);
            // 
            // LookupButton
            // 
            this.LookupButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            appearance1.Image = ((object)(resources.GetObject("appearance1.Image")));
            this.LookupButton.Appearance = appearance1;
            this.LookupButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.RoundedFlatButton;
            this.LookupButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.LookupButton.Location = new System.Drawing.Point(253, 0);
            this.LookupButton.Name = "LookupButton";
            this.LookupButton.ShowFocusRect = false;
            this.LookupButton.Size = new System.Drawing.Size(21, 21);
            this.LookupButton.TabIndex = 2;
            this.LookupButton.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            this.LookupButton.Click += new System.EventHandler(this.LookupButton_Click);
            // 
            // DeleteButton
            // 
            this.DeleteButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            appearance2.Image = ((object)(resources.GetObject("appearance2.Image")));
            this.DeleteButton.Appearance = appearance2;
            this.DeleteButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.RoundedFlatButton;
            this.DeleteButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.DeleteButton.Location = new System.Drawing.Point(280, 0);
            this.DeleteButton.Name = "DeleteButton";
            this.DeleteButton.ShowFocusRect = false;
            this.DeleteButton.Size = new System.Drawing.Size(21, 21);
            this.DeleteButton.TabIndex = 5;
            this.DeleteButton.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            this.DeleteButton.Click += new System.EventHandler(this.DeleteButton_Click);
            // 
            // lblAttribute
            // 
            appearance3.TextTrimming = Infragistics.Win.TextTrimming.EllipsisCharacter;
            appearance3.TextVAlignAsString = "Middle";
            this.lblAttribute.Appearance = appearance3;
            this.lblAttribute.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblAttribute.Location = new System.Drawing.Point(0, 0);
            this.lblAttribute.Name = "lblAttribute";
            this.lblAttribute.Size = new System.Drawing.Size(108, 21);
            this.lblAttribute.TabIndex = 6;
            this.lblAttribute.WrapText = false;
            this.lblAttribute.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lblAttribute_MouseDown);
            this.lblAttribute.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lblAttribute_MouseMove);
            this.lblAttribute.MouseUp += new System.Windows.Forms.MouseEventHandler(this.lblAttribute_MouseUp);
            // 
            // AttributeMappingControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblAttribute);
            this.Controls.Add(this.DeleteButton);
            this.Controls.Add(this.LookupButton);
            this.Controls.Add(this.cmbMapping);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "AttributeMappingControl";
            this.Size = new System.Drawing.Size(302, 22);
            this.ResumeLayout(false);
        }
        #endregion
        private System.Windows.Forms.ComboBox cmbMapping;
        private Infragistics.Win.Misc.UltraButton LookupButton;
        public Infragistics.Win.Misc.UltraButton DeleteButton;
        protected System.Windows.Forms.ToolTip m_toolTip;
        private Infragistics.Win.Misc.UltraLabel lblAttribute;
    }
}
