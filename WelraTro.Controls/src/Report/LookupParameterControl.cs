/*
 * Lets the user pick an existing report parameter, or create one with ParameterWizard, and shows
 * the picked parameter as an expression token in a text box. Populate must be called first: it
 * loads a ParameterWizardContext from DataManager, fills the name list, and selects the parameter
 * already named in Expression. Selecting a name rewrites Expression through UpdateUI, and
 * m_lockEvents keeps list changes made by code from doing the same. Creating a parameter refreshes
 * the list and raises ParametersChanged with the context's whole parameter collection.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using WelraTro.Toolkit;
using WelraTro.Toolkit.Forms;
using WelraTro.Reporting.Rql;
using WelraTro.Reporting.Report.Definition;

namespace WelraTro.Controls.Report
{
    public partial class LookupParameterControl : UserControl
    {
        public event ParametersChangedEventHandler ParametersChanged;

        private ILookupDataManager m_dataManager;
        private ParameterWizardContext m_context;
        /// <summary>
        /// Set while the list or the text is changed by code, so m_names_SelectedValueChanged
        /// ignores the events those changes raise.
        /// </summary>
        private bool m_lockEvents;

        public LookupParameterControl()
        {
            InitializeComponent();
            m_image.Image = WelraTro.Framework.Resources.Img_gear_view_32;
        }

        public string Expression
        {
            get { return m_value.Text; }
            set { m_value.Text = value; }
        }
        public ILookupDataManager DataManager
        {
            get { return m_dataManager; }
            set { m_dataManager = value; }
        }

        /// <summary>
        /// The list is bound to plain name strings, so SelectedValue is the parameter name and
        /// serves as the key into the context's parameters; returns null when nothing is selected.
        /// </summary>
        Parameter CurrentInfo
        {
            get
            {
                if (m_names.SelectedIndex > -1)
                {
                    return m_context.Parameters[(string)m_names.SelectedValue];
                }
                return null;
            }
        }

        public void Populate(string uniqueName)
        {
            try
            {
                Cursor = Cursors.WaitCursor;

                // The result is cast, so DataManager must return a ParameterWizardContext for this
                // context type.
                m_context = (ParameterWizardContext)m_dataManager.GetLookup(new LookupParameterContext(uniqueName), true);

                RefreshList();
                //select first name into field
                string sParam = ExpressionTokens.GetParameterName(Expression, false);
                // The selection happens after RefreshList has released m_lockEvents, so the change
                // handler runs UpdateUI and rewrites Expression as that parameter's token; a name
                // the context does not know clears the selection.
                if (m_context.Parameters.Contains(sParam))
                    m_names.SelectedItem = m_context.Parameters[sParam].Name;
                else
                    m_names.SelectedIndex = -1;
            }
            catch (Exception ex)
            {
                EventLogger.LogError(ex.Message, 1001, ex);
                InfoBox.Show(this, ex);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        void RefreshList()
        {
            m_lockEvents = true;

            System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string>();

            //get the par names
            var treeDim = m_context.ModuleInfoProvider.MapTreeDimension(m_context.ModuleInfo);

            // Lists only parameters whose source is this module's attribute, or the mapped tree
            // dimension's attribute when one exists, sorted by name.
            names.AddRange(m_context.Parameters
                .Where(p => p.Source.Attribute == m_context.ModuleInfo.UniqueName || treeDim != null && p.Source.Attribute == treeDim.TreeDimensionAttribute.UniqueName)
                .OrderBy(p => p.Name).Select(p => p.Name));

            m_names.DataSource = names;
            // Binding a DataSource selects its first item, so the selection is cleared explicitly
            // while events are still locked.
            m_names.SelectedIndex = -1;
            m_lockEvents = false;
        }

        void UpdateUI()
        {
            m_lockEvents = true;
            Parameter par = CurrentInfo;
            if (par == null)
            {
                m_value.Text = String.Empty;
            }
            else
            {
                m_value.Text = ExpressionTokens.GetParameterToken(par.Name, false);
            }
            m_lockEvents = false;
        }

        private void m_names_SelectedValueChanged(object sender, EventArgs e)
        {
            if (m_lockEvents) return;
            UpdateUI();
        }

        private void m_create_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;

                // Clearing the current parameter and the edit flag makes the wizard start a new
                // parameter; after OK, CurrentParameter is read back to select the new name.
                m_context.CurrentParameter = null;
                m_context.EditExisting = false;
                ParameterWizard dlg = new ParameterWizard(m_context);
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    RefreshList();
                    m_names.SelectedItem = m_context.CurrentParameter.Name;
                    OnParametersChanged();
                }
            }
            catch (Exception ex)
            {
                EventLogger.LogError(ex.Message, 1001, ex);
                InfoBox.Show(this, ex);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Passes the whole parameter collection, not just the new parameter, and raises the event
        /// only when a handler is attached.
        /// </summary>
        void OnParametersChanged()
        {
            if (ParametersChanged != null)
            {
                ParametersChanged(this, new ParametersChangedEventArgs() { Parameters = m_context.Parameters });
            }
        }
    }

    public class LookupParameterContext
    {
        public string UniqueName { get; set; }

        internal LookupParameterContext(string uniqueName)
        {
            UniqueName = uniqueName;
        }
    }

    public class ParametersChangedEventArgs : EventArgs
    {
        public Reporting.Report.Definition.ParameterCollection Parameters { get; set; }
    }
}
