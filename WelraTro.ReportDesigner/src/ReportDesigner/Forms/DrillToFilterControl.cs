/*
 * A filter row for one drill-to: it adds a drill icon, sets the edit button image and takes the
 * drill-to name as its control Name, which DrillToPane uses to refuse duplicates and to edit or
 * delete by name.
 */
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.Misc;
using WelraTro.Toolkit.Forms;
using Resources = WelraTro.Framework.Resources;

namespace WelraTro.ReportDesigner.Forms
{
    public class DrillToFilterControl : FilterControl
    {
        public DrillToFilterControl(string drillToName)
        {
            InitializeComponent();
            Icon.Image = Resources.Img_power_drill_16;
            EditButton.Appearance.Image = Resources.Img_document_edit_16;
            Name = drillToName;
        }

        #region Component Designer generated code

        private System.ComponentModel.IContainer components;
        public PictureBox Icon;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(DrillToFilterControl));
            Icon = new PictureBox();
            ((System.ComponentModel.ISupportInitialize) (Icon)).BeginInit();
            SuspendLayout();
            // 
            // EditButton
            // 
            resources.ApplyResources(EditButton, "EditButton");
            m_toolTip.SetToolTip(EditButton, resources.GetString("EditButton.ToolTip"));
            // 
            // DeleteButton
            // 
            resources.ApplyResources(DeleteButton, "DeleteButton");
            m_toolTip.SetToolTip(DeleteButton, resources.GetString("DeleteButton.ToolTip"));
            // 
            // m_label
            // 
            resources.ApplyResources(m_label, "m_label");
            // 
            // Filter
            // 
            resources.ApplyResources(Filter, "Filter");
            // 
            // Icon
            // 
            resources.ApplyResources(Icon, "Icon");
            Icon.Name = "Icon";
            Icon.TabStop = false;
            // 
            // DrillToFilterControl
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(Icon);
            Name = "DrillToFilterControl";
            Controls.SetChildIndex(Icon, 0);
            Controls.SetChildIndex(EditButton, 0);
            Controls.SetChildIndex(m_label, 0);
            Controls.SetChildIndex(Filter, 0);
            Controls.SetChildIndex(DeleteButton, 0);
            ((System.ComponentModel.ISupportInitialize) (Icon)).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
