/*
 * A pane for entering a single cell reference, shown in a text box with a leading "=". The button
 * passes the current reference to the external RangeSelector, together with a callback that checks
 * and stores the picked range. Every text change raises CellReferenceChanged. The event carries
 * the reference, or null when the box is empty or the reference is invalid. Leaving the box with a
 * bad reference is cancelled through Validating. Validation reads Bounds for any non-empty
 * reference, so Bounds should be set before text is entered.
 */
using System.ComponentModel;
using System.Windows.Forms;
using WelraTro.Reporting.Report.Definition;
using WelraTro.Reporting.Report.Excel;
using WelraTro.Toolkit.Forms;
using System;
using Appearance = Infragistics.Win.Appearance;
using Resources = WelraTro.Framework.Resources;

namespace WelraTro.ReportDesigner.Forms
{
    public class CellReferencePane : UserControl
    {
        // Raised when the entered cell reference changes.
        public event EventHandler<CellReferenceChangedEventArgs> CellReferenceChanged;

        /// <summary>
        /// Receives the current Range and an accept callback. The callback returns true only when
        /// the picked range passed validation and was stored.
        /// </summary>
        public Action<string, Func<string, bool>> RangeSelector { get; set; }

        public ItemBounds Bounds { get; set; }

        public string Range
        {
            // Strips every leading '=' before testing, so "=A1" yields "A1" and a lone "=" or
            // whitespace yields null.
            get { return !String.IsNullOrWhiteSpace(txtRange.Text.TrimStart('=')) ? txtRange.Text.TrimStart('=') : null; }
            // Setting the text raises TextChanged, so assigning Range also fires
            // CellReferenceChanged.
            set { txtRange.Text = value == null ? string.Empty : "=" + value; }
        }


        public CellReferencePane()
        {
            InitializeComponent();
            GetRangeButton.Appearance.Image = Resources.Img_set_range_16;
        }

        private void GetRangeButton_Click(object sender, EventArgs e)
        {
            if (RangeSelector != null)
            {
                // Validation here shows the error box, because the user explicitly picked this
                // range.
                RangeSelector(Range, result =>
                {
                    bool valid = ValidateRange(result, true);
                    if (!valid)
                        return false;
                    Range = result;
                    return true;
                });
            }
        }

        /// <summary>
        /// An empty or null reference counts as valid, meaning no reference. A reference that does
        /// not parse returns false without any message.
        /// </summary>
        private bool ValidateRange(string result, bool showError = true)
        {
            if (String.IsNullOrEmpty(result))
                return true;
            var excelRange = new ExcelRange(result);
            if (!excelRange.IsValid)
                return false;
            // The row check always runs; the error box is shown only when showError is true.
            if (excelRange.Row != Bounds.Row)
            {
                if (showError)
                    MsgBox.ErrorBox(this, Resources.MustReferenceFromSameRow);
                return false;
            }
            return true;
        }

        private void txtRange_TextChanged(object sender, EventArgs e)
        {
            var range = Range;
            // Passes false so that typing does not pop an error box on each keystroke. A reference
            // that fails validation is reported to listeners as null.
            if (!ValidateRange(range, false))
                range = null;
            if (CellReferenceChanged != null)
            {
                CellReferenceChanged(this, new CellReferenceChangedEventArgs(range));
            }
        }

        private void txtRange_Validating(object sender, CancelEventArgs e)
        {
            // Uses the default showError, so leaving the box with a wrong-row reference shows the
            // error, and Cancel keeps focus in the box.
            e.Cancel = !ValidateRange(Range);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components;
        private TextBox txtRange;
        private Infragistics.Win.Misc.UltraButton GetRangeButton;
        private Infragistics.Win.Misc.UltraGroupBox ultraGroupBox1;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(CellReferencePane));
            var appearance1 = new Appearance();
            var appearance2 = new Appearance();
            this.txtRange = new TextBox();
            this.GetRangeButton = new Infragistics.Win.Misc.UltraButton();
            this.ultraGroupBox1 = new Infragistics.Win.Misc.UltraGroupBox();
            ((System.ComponentModel.ISupportInitialize)(this.ultraGroupBox1)).BeginInit();
            this.ultraGroupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // txtRange
            // 
            resources.ApplyResources(this.txtRange, "txtRange");
            this.txtRange.Name = "txtRange";
            this.txtRange.TextChanged += new System.EventHandler(this.txtRange_TextChanged);
            this.txtRange.Validating += new System.ComponentModel.CancelEventHandler(this.txtRange_Validating);
            // 
            // GetRangeButton
            // 
            resources.ApplyResources(this.GetRangeButton, "GetRangeButton");
            appearance1.Image = resources.GetObject("appearance1.Image");
            resources.ApplyResources(appearance1.FontData, "appearance1.FontData");
            resources.ApplyResources(appearance1, "appearance1");
            appearance1.ForceApplyResources = "FontData|";
            this.GetRangeButton.Appearance = appearance1;
            this.GetRangeButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsVistaButton;
            this.GetRangeButton.Name = "GetRangeButton";
            this.GetRangeButton.ShowFocusRect = false;
            this.GetRangeButton.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            this.GetRangeButton.Click += new System.EventHandler(this.GetRangeButton_Click);
            // 
            // ultraGroupBox1
            // 
            this.ultraGroupBox1.BorderStyle = Infragistics.Win.Misc.GroupBoxBorderStyle.Island;
            this.ultraGroupBox1.CaptionAlignment = Infragistics.Win.Misc.GroupBoxCaptionAlignment.Left;
            this.ultraGroupBox1.Controls.Add(this.GetRangeButton);
            this.ultraGroupBox1.Controls.Add(this.txtRange);
            resources.ApplyResources(this.ultraGroupBox1, "ultraGroupBox1");
            resources.ApplyResources(appearance2.FontData, "appearance2.FontData");
            appearance2.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            resources.ApplyResources(appearance2, "appearance2");
            appearance2.ForceApplyResources = "FontData|";
            this.ultraGroupBox1.HeaderAppearance = appearance2;
            this.ultraGroupBox1.Name = "ultraGroupBox1";
            // 
            // CellReferencePane
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ultraGroupBox1);
            this.Name = "CellReferencePane";
            ((System.ComponentModel.ISupportInitialize)(this.ultraGroupBox1)).EndInit();
            this.ultraGroupBox1.ResumeLayout(false);
            this.ultraGroupBox1.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }

    public class CellReferenceChangedEventArgs : EventArgs
    {
        public string Range { get; private set; }

        public CellReferenceChangedEventArgs(string range)
        {
            Range = range;
        }
    }
}
