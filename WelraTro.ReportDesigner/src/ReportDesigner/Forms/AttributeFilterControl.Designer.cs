namespace WelraTro.ReportDesigner.Forms
{
    partial class AttributeFilterControl : FilterControl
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
            Icon = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(Icon)).BeginInit();
            this.SuspendLayout();
            // 
            // EditButton
            // 
            EditButton.Location = new System.Drawing.Point(99, 0);
            this.m_toolTip.SetToolTip(EditButton, "Edit filter");
            EditButton.Visible = false;
            // 
            // DeleteButton
            // 
            DeleteButton.Location = new System.Drawing.Point(125, 0);
            this.m_toolTip.SetToolTip(DeleteButton, "Delete filter");
            // 
            // m_label
            // 
            this.m_label.Location = new System.Drawing.Point(28, 3);
            // 
            // Filter
            // 
            this.Filter.Location = new System.Drawing.Point(73, 0);
            this.Filter.Size = new System.Drawing.Size(22, 20);
            this.Filter.Visible = false;
            // 
            // Icon
            // 
            Icon.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            Icon.Location = new System.Drawing.Point(0, 0);
            Icon.Name = "Icon";
            Icon.Size = new System.Drawing.Size(22, 22);
            Icon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            Icon.TabIndex = 6;
            Icon.TabStop = false;
            // 
            // AttributeFilterControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(Icon);
            this.Name = "AttributeFilterControl";
            this.Size = new System.Drawing.Size(150, 22);
            this.Controls.SetChildIndex(this.m_label, 0);
            this.Controls.SetChildIndex(this.Filter, 0);
            this.Controls.SetChildIndex(EditButton, 0);
            this.Controls.SetChildIndex(DeleteButton, 0);
            this.Controls.SetChildIndex(Icon, 0);
            ((System.ComponentModel.ISupportInitialize)(Icon)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        public System.Windows.Forms.PictureBox Icon;
    }
}
