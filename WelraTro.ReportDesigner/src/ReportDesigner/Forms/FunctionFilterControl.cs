/*
 * A filter row, built on FilterControl, that adds a clock icon in a PictureBox and takes its Name
 * from the function name passed in. InitializeComponent creates the icon, applies localized
 * resources and tooltips to the inherited child controls, and sets their stacking order. The
 * constructor must call InitializeComponent before it touches Icon, because Icon is created there.
 */
using System.ComponentModel;
using System.Windows.Forms;
using WelraTro.Framework;

namespace WelraTro.ReportDesigner.Forms
{
    public class FunctionFilterControl : FilterControl
    {
        private IContainer components = null;
        public PictureBox Icon;

        public FunctionFilterControl (string functionName)
        {
            // Icon is still null until this call creates it, so the image can only be assigned
            // after it.
            this.InitializeComponent();
            this.Icon.Image = Resources.clock_16;
            // InitializeComponent sets Name to "FunctionFilterControl", so this assignment has to
            // come after it or it would be overwritten.
            this.Name = functionName;
        }

        protected override void Dispose (bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent ()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(FunctionFilterControl));
            // Icon is the only control created here. EditButton, DeleteButton, m_label, Filter and
            // m_toolTip come from FilterControl, and this method only reapplies this class's
            // resources to them.
            Icon = new PictureBox();
            ((System.ComponentModel.ISupportInitialize)(Icon)).BeginInit();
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
            // $this
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(this.Icon);
            Name = "FunctionFilterControl";
            // Each SetChildIndex(…, 0) moves a control to the front of the collection. The final
            // order is DeleteButton, Filter, m_label, EditButton, Icon, and that order decides
            // z-order and docking.
            Controls.SetChildIndex(Icon, 0);
            Controls.SetChildIndex(EditButton, 0);
            Controls.SetChildIndex(m_label, 0);
            Controls.SetChildIndex(Filter, 0);
            Controls.SetChildIndex(DeleteButton, 0);
            ((System.ComponentModel.ISupportInitialize)(Icon)).EndInit();
            // ResumeLayout(false) skips the pending layout, and the explicit PerformLayout then
            // runs it once, after the icon is in place.
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
