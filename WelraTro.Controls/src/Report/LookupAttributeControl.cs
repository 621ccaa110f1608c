/*
 * Shows the columns of a lookup table as a single-select list of attributes and exposes the
 * selected one. Init must supply a data manager before the control loads; the Load handler then
 * fetches the table on a background task and uses SyncInvoke to fill the list, or to show the
 * error message, on the UI thread.
 */
using System;
using System.Data;
using System.Threading.Tasks;
using System.Windows.Forms;
using WelraTro.Reporting;
using WelraTro.Reporting.Rql;
using WelraTro.ReportDesigner.Shared.ViewModels.Windows;
using WelraTro.Toolkit;
using WelraTro.Toolkit.Forms;

namespace WelraTro.Controls.Report
{
    public partial class LookupAttributeControl : UserControl
    {
        private ILookupDataManager m_dataManager;

        public LookupAttributeControl()
        {
            InitializeComponent();
            UIHelper.Vista.SetVistaTheme(m_listView);
        }

        public void Init(ILookupDataManager dataManager)
        {
            m_dataManager = dataManager;
        }

        public NameValueItem<string> SelectedAttribute
        {
            get
            {
                // Null when nothing is selected; otherwise the item's Text is the column caption
                // and its Name is the column name.
                if (m_listView.SelectedItems.Count <= 0)
                    return null;
                return new NameValueItem<string>(m_listView.SelectedItems[0].Text, m_listView.SelectedItems[0].Name);
            }
        }

        private void LookupAttributeControl_Load(object sender, EventArgs e)
        {
            if (UIHelper.IsDesignMode(this))
                return;

            Cursor = Cursors.WaitCursor;
            // The fetch runs off the UI thread, and the wait cursor stays until one of the two
            // invoked branches resets it.
            Task.Factory.StartNew(() =>
                {
                    DataTable dt;
                    try
                    {
                        dt = (DataTable) m_dataManager.GetLookup("!");
                    }
                    catch (Exception ex)
                    {
                        this.SyncInvoke(() =>
                        {
                            Cursor = Cursors.Default;
                            MessageBox.Show(this, ex.Message);
                        });
                        return;
                    }
                    this.SyncInvoke(() =>
                    {
                        m_listView.SuspendLayout();
                        m_listView.Items.Clear();
                        // Each column becomes one item keyed by its name and shown by its caption;
                        // the table's rows are not used.
                        foreach (DataColumn dc in dt.Columns)
                        {
                            m_listView.Items.Add(dc.ColumnName, dc.Caption, 0);
                        }
                        // Sizes the only column to the client width minus one scroll bar width and
                        // four pixels of margin.
                        m_listView.Columns[0].Width = m_listView.ClientSize.Width -
                                                      SystemInformation.VerticalScrollBarWidth - 4;
                        m_listView.ResumeLayout();
                        Cursor = Cursors.Default;
                    });
                });
        }
    }
}
