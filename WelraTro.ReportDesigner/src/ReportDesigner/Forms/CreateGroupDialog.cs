/*
 * A fixed-size modal choice dialog. The caller tells the outcome apart by DialogResult: the
 * create-row link returns Yes, the create-column link returns No, and cancel returns Cancel.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Resources = WelraTro.Framework.Resources;


namespace WelraTro.ReportDesigner.Forms
{
    public class CreateGroupDialog : Form
    {
        // Required designer variable.
        private IContainer components;
        private WelraTro.Controls.CommandLink m_cancel;
        private WelraTro.Controls.CommandLink m_createRow;
        private WelraTro.Controls.CommandLink m_createColumn;
        private PictureBox pictureBox1;

        public CreateGroupDialog()
        {
            InitializeComponent();
            // Runs after InitializeComponent, so it replaces any image that the resource file
            // applied.
            pictureBox1.Image = Resources.Img_table_new_32;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(CreateGroupDialog));
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.m_createColumn = new WelraTro.Controls.CommandLink();
            this.m_createRow = new WelraTro.Controls.CommandLink();
            this.m_cancel = new WelraTro.Controls.CommandLink();
            var label1 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(115)))), ((int)(((byte)(70)))));
            label1.Name = "label1";
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // m_createColumn
            // 
            resources.ApplyResources(this.m_createColumn, "m_createColumn");
            this.m_createColumn.DialogResult = System.Windows.Forms.DialogResult.No;
            this.m_createColumn.Name = "m_createColumn";
            this.m_createColumn.UseVisualStyleBackColor = true;
            // 
            // m_createRow
            // 
            resources.ApplyResources(this.m_createRow, "m_createRow");
            this.m_createRow.DialogResult = System.Windows.Forms.DialogResult.Yes;
            this.m_createRow.Name = "m_createRow";
            this.m_createRow.UseVisualStyleBackColor = true;
            // 
            // m_cancel
            // 
            resources.ApplyResources(this.m_cancel, "m_cancel");
            this.m_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_cancel.Name = "m_cancel";
            this.m_cancel.UseVisualStyleBackColor = true;
            // 
            // CreateGroupDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.m_createColumn);
            this.Controls.Add(this.m_createRow);
            this.Controls.Add(this.m_cancel);
            this.Controls.Add(label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CreateGroupDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
