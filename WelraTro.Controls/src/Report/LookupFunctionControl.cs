/*
 * Lets the user pick a period function from a grid and, optionally, a period parameter it is based
 * on, and turns that choice into a token through ExpressionTokens.GetPeriodFunctionToken. Populate
 * binds the grid to the function nodes and fills the combo box with the period parameters that the
 * data manager returns. The Expression setter keeps an initial token, which the Load handler
 * parses to select the matching grid row and combo entry. The getter reads the live selection on
 * every call, so it reflects the user's changes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using WelraTro.Reporting;
using WelraTro.Reporting.Report;
using WelraTro.Reporting.Rql;
using WelraTro.Toolkit;
using WelraTro.Toolkit.Forms;

namespace WelraTro.Controls.Report
{
    public class LookupFunctionControl : UserControl
    {
        /// <summary>
        /// The token stored by the Expression setter and parsed once, in the Load handler.
        /// </summary>
        private string _initialExpression;

        private IContainer components;
        private DataGridView gridFunctions;
        private Panel pnlParameters;
        private ComboBox cmbParameters;
        private Label label1;

        public LookupFunctionControl()
        {
            InitializeComponent();

            // Selection waits until Load, once the grid has been bound. FailSafeMethod wraps the
            // call.
            this.Load += (s, e) =>
            {
                this.FailSafeMethod(SelectCurrentItem);
            };
        }

        /// <summary>
        /// Hidden from the designer. It must be set before Populate, which asks it for the
        /// parameter lookup.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ILookupDataManager DataManager { get; set; }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string Expression
        {
            // Example: the row named f with the combo at index 2 holding p gives
            // GetPeriodFunctionToken(f, p). Index 0 gives GetPeriodFunctionToken(f, null), and no
            // selected row gives null.
            get 
            {
                var selectedRows = gridFunctions.SelectedRows;
                string functionName = null;
                string parameterName = null;

                // Full-row single select, so only the first selected row is read. Its cell 0 holds
                // the function name.
                if (selectedRows.Count > 0)
                {
                    functionName = selectedRows[0].Cells[0].Value as string;
                }

                if (functionName == null)
                {
                    return null;
                }

                // Index 0 is the "<CurrentPeriod>" entry, which leaves the parameter null.
                if (cmbParameters.SelectedIndex > 0)
                {
                    parameterName = cmbParameters.SelectedItem?.ToString() ?? "";
                }

                return ExpressionTokens.GetPeriodFunctionToken(functionName, parameterName); 
            }
            // The setter only stores the value; it is applied on Load. It must therefore be set
            // before the control is shown, and Populate must already have filled the grid and
            // list.
            set { _initialExpression = value; }
        }

        /// <summary>
        /// Rows are anonymous Name/DisplayName objects, and the getter and SelectCurrentItem read
        /// cell 0 as Name. A null functions collection sets the grid's DataSource to null.
        /// </summary>
        public void Populate(string uniqueName, ItemNodeCollection functions)
        {
            try
            {
                Cursor = Cursors.WaitCursor;

                var functionList = functions?
                    .OfType<FunctionNode>()
                    .Select(f => new { Name = f.Name, DisplayName = f.GetDisplayName() })
                    .ToArray();

                gridFunctions.DataSource = functionList;
                gridFunctions.AutoResizeColumns();

                //Retrieve current parameters
                var parameters = (ParameterWizardContext)DataManager.GetLookup(new LookupParameterContext(uniqueName), true);


                // Only parameters flagged IsPeriod are offered. Their names are boxed as object so
                // they can go to AddRange.
                var periodParameters = parameters?
                    .Parameters?
                    .Where(p => p.IsPeriod)
                    .Select(p => (object)p.Name)
                    .ToArray();

                // With no period parameters the panel collapses to height 0 and the combo box
                // stays empty, so the getter sends a null parameter.
                if (periodParameters == null || periodParameters.Length == 0)
                {
                    pnlParameters.Height = 0;
                }
                else
                {
                    // This entry sits at index 0 as the default selection, and it is always the
                    // first item.
                    cmbParameters.Items.Add("<CurrentPeriod>");
                    cmbParameters.Items.AddRange(periodParameters);
                    cmbParameters.SelectedIndex = 0;
                }
            }
            catch (Exception e)
            {
                EventLogger.LogError(e.Message, 1001, e);
                InfoBox.Show(this, e);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Runs only when GetPeriodFunction parses the stored token. Otherwise the grid and combo
        /// box keep the state that Populate left.
        /// </summary>
        private void SelectCurrentItem()
        {
            string functionName;
            string parameter;

            if (ExpressionTokens.GetPeriodFunction(_initialExpression, out functionName, out parameter))
            {
                // The comparison uses cell 0, the Name column. A function missing from the grid
                // leaves the selection as it is.
                var match = gridFunctions.Rows
                    .OfType<DataGridViewRow>()
                    .Where(i => i.Cells[0].Value.ToString() == functionName)
                    .FirstOrDefault();

                if (match != null)
                {
                    // In full-row mode, ClearSelection followed by CurrentCell selects just the
                    // matching row, and the scroll brings that row into view.
                    gridFunctions.ClearSelection();
                    gridFunctions.CurrentCell = match.Cells[0];
                    gridFunctions.FirstDisplayedScrollingRowIndex = match.Index;
                }

                //Select parameter
                if (cmbParameters.Items.Count > 0)
                {
                    var paramMatch = cmbParameters.Items.IndexOf(parameter);
                    // An unknown or null parameter falls back to index 0.
                    cmbParameters.SelectedIndex = paramMatch >= 0 ? paramMatch : 0;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The grid is read-only, full-row and single-select, which is what lets the getter read
        /// only the first selected row. The parameter panel docks at the bottom at 42 pixels high,
        /// and Populate sets it to 0 when there are no period parameters.
        /// </summary>
        private void InitializeComponent()
        {
            gridFunctions = new DataGridView();
            pnlParameters = new Panel();
            cmbParameters = new ComboBox();
            label1 = new Label();
            ((ISupportInitialize)gridFunctions).BeginInit();
            pnlParameters.SuspendLayout();
            SuspendLayout();
            // 
            // gridFunctions
            // 
            gridFunctions.AllowUserToAddRows = false;
            gridFunctions.AllowUserToDeleteRows = false;
            gridFunctions.AllowUserToResizeRows = false;
            gridFunctions.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            gridFunctions.BorderStyle = BorderStyle.None;
            gridFunctions.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            gridFunctions.Dock = DockStyle.Fill;
            gridFunctions.Location = new Point(0, 0);
            gridFunctions.MultiSelect = false;
            gridFunctions.Name = "gridFunctions";
            gridFunctions.ReadOnly = true;
            gridFunctions.RowHeadersVisible = false;
            gridFunctions.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            gridFunctions.Size = new Size(257, 318);
            gridFunctions.TabIndex = 1;
            // 
            // pnlParameters
            // 
            pnlParameters.Controls.Add(cmbParameters);
            pnlParameters.Controls.Add(label1);
            pnlParameters.Dock = DockStyle.Bottom;
            pnlParameters.Location = new Point(0, 318);
            pnlParameters.Name = "pnlParameters";
            pnlParameters.Size = new Size(257, 42);
            pnlParameters.TabIndex = 2;
            // 
            // cmbParameters
            // 
            cmbParameters.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            cmbParameters.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbParameters.FormattingEnabled = true;
            cmbParameters.Location = new Point(89, 10);
            cmbParameters.Name = "cmbParameters";
            cmbParameters.Size = new Size(161, 21);
            cmbParameters.TabIndex = 1;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(3, 13);
            label1.Name = "label1";
            label1.Size = new Size(52, 13);
            label1.TabIndex = 0;
            label1.Text = "Based on";
            // 
            // LookupFunctionControl
            // 
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(gridFunctions);
            Controls.Add(pnlParameters);
            Name = "LookupFunctionControl";
            Size = new Size(257, 360);
            ((ISupportInitialize)gridFunctions).EndInit();
            pnlParameters.ResumeLayout(false);
            pnlParameters.PerformLayout();
            ResumeLayout(false);
        }
    }
}
