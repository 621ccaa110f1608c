/*
 * A control with a single button that cycles a sort order and shows it as an icon and tooltip. The
 * value is kept in the button's data-bound Tag. Each click advances the value, writes it back
 * through the binding, and redraws the button. Load redraws the button once so it matches the
 * starting Tag. The inherited Filter box is hidden.
 */
using System;
using System.Windows.Forms;
using WelraTro.Framework;
using WelraTro.Reporting.Rql;

namespace WelraTro.ReportDesigner.Forms
{
    public class SortingFilterControl : FilterControl
    {
        #region Designer
        private System.ComponentModel.IContainer components;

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
            this.SuspendLayout();
            // 
            // EditButton
            // 
            this.EditButton.Location = new System.Drawing.Point(102, 0);
            this.m_toolTip.SetToolTip(this.EditButton, "Edit filter");
            this.EditButton.Click += new System.EventHandler(this.EditButton_Click);
            // 
            // DeleteButton
            // 
            this.DeleteButton.Location = new System.Drawing.Point(125, 0);
            this.m_toolTip.SetToolTip(this.DeleteButton, "Delete filter");
            this.Filter.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.Filter.Location = new System.Drawing.Point(50, 0);
            this.Filter.Size = new System.Drawing.Size(46, 20);
            this.Filter.Visible = false;
            // 
            // SortingFilterControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "SortingFilterControl";
            this.Size = new System.Drawing.Size(150, 22);
            this.Load += new System.EventHandler(this.SortingFilterControl_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        public SortingFilterControl(string uniqueName)
        {
            InitializeComponent();
            // Runs after InitializeComponent so the caller's name replaces the designer name set
            // there.
            this.Name = uniqueName;
            EditButton.Appearance.Image = Resources.Img_sort_none_16;
        }

        RqlSorting Sorting
        {
            // Unboxing requires the Tag to already hold an RqlSorting before this is read.
            get { return (RqlSorting)EditButton.Tag; }
            set
            {
               EditButton.Tag = value;
                // Pushes the new Tag through the binding straight away so the bound source sees
                // each click.
                EditButton.DataBindings["Tag"].WriteValue();
            }
        }

        private void SortingFilterControl_Load(object sender, EventArgs e)
        {
            UpdateUI();
        }

        private void EditButton_Click(object sender, EventArgs e)
        {
            // Cycles through the first three enum values by their integer value, wrapping after
            // the third; this assumes Unsorted, Ascending and Descending are 0 to 2.
            Sorting = (RqlSorting)(((int)Sorting + 1) % 3);
            // For example, a stored value of 2 becomes (2 + 1) % 3 = 0, so the cycle starts again.
            UpdateUI();
        }

        private void UpdateUI()
        {
            // A value matching no case keeps the current image.
            switch (Sorting)
            {
                case RqlSorting.Ascending:
                    EditButton.Appearance.Image = Resources.Img_sort_ascending_16;
                    break;
                case RqlSorting.Descending:
                    EditButton.Appearance.Image = Resources.Img_sort_descending_16;
                    break;
                case RqlSorting.None:
                    EditButton.Appearance.Image = Resources.Img_sort_none_16;
                    break;
            }
            // Any value other than Unsorted or Ascending gets the descending tooltip.
            this.m_toolTip.SetToolTip(this.EditButton, Sorting == RqlSorting.None ? Resources.SortNone :
                Sorting == RqlSorting.Ascending ? Resources.SortAscending : Resources.SortDescending);
        }
    }
}
