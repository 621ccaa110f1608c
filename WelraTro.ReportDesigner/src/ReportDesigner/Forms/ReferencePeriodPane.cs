/*
 * A small pane edits a HistoryElement through data binding: the text box is bound to Name and the
 * check box to UseOffset with the value inverted, so the box is checked when UseOffset is false.
 * Both bindings write to the element as the user types or clicks, not on validation.
 */
using System.ComponentModel;
using System.Windows.Forms;
using WelraTro.Controls.Configuration;
using WelraTro.Reporting.Report.Definition;
using WelraTro.Reporting.Rql;

namespace WelraTro.ReportDesigner.Forms
{
    public class ReferencePeriodPane : UserControl
    {
        #region Public Methods

        public ReferencePeriodPane()
        {
            InitializeComponent();
        }

        #endregion

        #region Internal Methods

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ConfigurationContext Context { get; set; }

        /// <summary>
        /// Existing bindings are cleared first so calling Attach for another element rebinds
        /// instead of adding a second binding on the same property, which WinForms rejects.
        /// </summary>
        internal void Attach(HistoryElement history)
        {
            txtName.DataBindings.Clear();
            txtName.DataBindings.Add("Text", history, "Name", false, DataSourceUpdateMode.OnPropertyChanged);

            // Formatting is enabled so Format and Parse run; one InvertFlag serves both directions
            // because negation undoes itself: UseOffset true shows unchecked, and checking the box
            // stores false.
            var binding = new Binding("Checked", history, "UseOffset", true, DataSourceUpdateMode.OnPropertyChanged);
            binding.Format += InvertFlag;
            binding.Parse  += InvertFlag;

            chkLastYear.DataBindings.Clear();
            chkLastYear.DataBindings.Add(binding);
        }

        /// <summary>
        /// Casts the value to bool, so it expects a non-null boolean in both directions.
        /// </summary>
        private static void InvertFlag(object sender, ConvertEventArgs e)
        {
            e.Value = !(bool)e.Value;
        }

        #endregion

        #region Component Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReferencePeriodPane));
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            this.txtName = new System.Windows.Forms.TextBox();
            this.lblTitle = new System.Windows.Forms.Label();
            this.chkLastYear = new System.Windows.Forms.CheckBox();
            this.m_ultraGroup = new Infragistics.Win.Misc.UltraGroupBox();
            ((System.ComponentModel.ISupportInitialize)(this.m_ultraGroup)).BeginInit();
            this.m_ultraGroup.SuspendLayout();
            this.SuspendLayout();
            // 
            // txtName
            // 
            resources.ApplyResources(this.txtName, "txtName");
            this.txtName.Name = "txtName";
            // 
            // lblTitle
            // 
            resources.ApplyResources(this.lblTitle, "lblTitle");
            this.lblTitle.BackColor = global::System.Drawing.Color.Transparent;
            this.lblTitle.Name = "lblTitle";
            // 
            // chkLastYear
            // 
            resources.ApplyResources(this.chkLastYear, "chkLastYear");
            this.chkLastYear.BackColor = global::System.Drawing.Color.Transparent;
            this.chkLastYear.Name = "chkLastYear";
            this.chkLastYear.UseVisualStyleBackColor = false;
            // 
            // m_ultraGroup
            // 
            this.m_ultraGroup.BorderStyle = Infragistics.Win.Misc.GroupBoxBorderStyle.Dotted;
            this.m_ultraGroup.CaptionAlignment = Infragistics.Win.Misc.GroupBoxCaptionAlignment.Left;
            this.m_ultraGroup.Controls.Add(this.txtName);
            this.m_ultraGroup.Controls.Add(this.chkLastYear);
            this.m_ultraGroup.Controls.Add(this.lblTitle);
            resources.ApplyResources(this.m_ultraGroup, "m_ultraGroup");
            resources.ApplyResources(appearance1.FontData, "appearance1.FontData");
            appearance1.ForeColor = global::System.Drawing.SystemColors.ControlDarkDark;
            resources.ApplyResources(appearance1, "appearance1");
            appearance1.ForceApplyResources = "FontData|";
            this.m_ultraGroup.HeaderAppearance = appearance1;
            this.m_ultraGroup.Name = "m_ultraGroup";
            // 
            // ReferencePeriodPane
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_ultraGroup);
            this.DoubleBuffered = true;
            this.Name = "ReferencePeriodPane";
            ((System.ComponentModel.ISupportInitialize)(this.m_ultraGroup)).EndInit();
            this.m_ultraGroup.ResumeLayout(false);
            this.m_ultraGroup.PerformLayout();
            this.ResumeLayout(false);

        }

        private System.ComponentModel.IContainer components;
		#endregion Component Designer generated code

        private System.Windows.Forms.CheckBox chkLastYear;
        private System.Windows.Forms.TextBox txtName;
        private System.Windows.Forms.Label lblTitle;
        private Infragistics.Win.Misc.UltraGroupBox m_ultraGroup;
    }
}
