/*
 * A small top-most dialog for typing a cell address. The set-range button passes the address to an
 * optional callback and closes the dialog when the callback returns true or is absent. The
 * absolute checkbox rewrites a valid address in absolute or relative form, and assigning an
 * address ticks the box when the text contains '$'.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Resources;
using System.Windows.Forms;
using WelraTro.Reporting.Report.Excel;

namespace WelraTro.ReportDesigner.Forms
{
    public partial class CellReferenceDialog
        : Form
    {
        private readonly Func<string, bool> _onOk;

        public CellReferenceDialog()
        {
            InitializeComponent();
            btnSetRange.Appearance.Image = Framework.Resources.Img_select_range_16;
        }

        public CellReferenceDialog(Func<string, bool> onOk)
            : this()
        {
            _onOk = onOk;
        }

        private void btnSetRange_Click(object sender, EventArgs e)
        {
            // A false return keeps the dialog open so the address can be corrected.
            if ((_onOk != null) && !_onOk(this.CellAddress))
                return;
            this.Close();
        }

        public string CellAddress
        {
            get { return txtCellRef.Text; }
            set
            {
                txtCellRef.Text = value;
                this.AbsoluteAddress = !string.IsNullOrEmpty(value) && value.Contains('$');
            }
        }

        public bool AbsoluteAddress
        {
            get { return chkAbsolute.Checked; }
            set { chkAbsolute.Checked = value; }
        }

        private void chkAbsolute_Click(object sender, EventArgs e)
        {
            var exRange = new ExcelRange(this.CellAddress);
            if (exRange.IsValid)
            {
                this.CellAddress = exRange.ToString(absoluteCoords: chkAbsolute.Checked);
            }
        }
    }
}
