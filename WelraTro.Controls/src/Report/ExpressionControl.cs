/*
 * Base user control for one filter expression: it holds an ExpressionInfo and lets derived
 * controls raise FilterChanged and DeleteClicked and refresh through UpdateUI.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using WelraTro.Reporting;

namespace WelraTro.Controls.Report
{
    public class ExpressionControl : System.Windows.Forms.UserControl
    {
        private System.ComponentModel.IContainer components;

        public event EventHandler FilterChanged;
        public event EventHandler DeleteClicked;

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ExpressionInfo ExpressionInfo { get; protected set; }

        /// <summary>
        /// Skips InitializeComponent and leaves ExpressionInfo null; only the constructor that
        /// takes an ExpressionInfo sets it.
        /// </summary>
        public ExpressionControl()
        {
        }

        public ExpressionControl(ExpressionInfo info)
        {
            InitializeComponent();
            this.ExpressionInfo = info;
        }

        /// <summary>
        /// Does nothing in this class; derived controls override it to refresh their display.
        /// </summary>
        public virtual void UpdateUI(bool isFirst)
        {
        }

        /// <summary>
        /// Raising an event with no subscribers would throw NullReferenceException, hence the
        /// check; both raisers pass this control as sender and EventArgs.Empty.
        /// </summary>
        protected void OnFilterChanged()
        {
            if (FilterChanged != null)
                FilterChanged(this, EventArgs.Empty);
        }

        protected void OnDeleteClicked()
        {
            if (DeleteClicked != null)
                DeleteClicked(this, EventArgs.Empty);
        }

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
            this.SuspendLayout();
            // 
            // ExpressionControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "ExpressionControl";
            this.Size = new System.Drawing.Size(508, 72);
            this.ResumeLayout(false);
        }
    }
}
