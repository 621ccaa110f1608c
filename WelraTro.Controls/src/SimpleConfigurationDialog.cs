/*
 * Lets the user pick an integration model, then a connection of that model, then a company of that
 * connection, writing each choice into an ISimpleConfigurationViewModel. On Load, Init fills the
 * model list and restores the view model's saved selections level by level, loading each dependent
 * list through RefreshConnections and RefreshCompanies while the change handlers are detached.
 * Once reattached, the handlers cascade: a new model reloads connections and a new connection
 * reloads companies. OK is enabled only when the view model reports a complete configuration and
 * no wait cursor is pushed, and clicking it saves through the view model.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using WelraTro.Framework;
using WelraTro.Toolkit;
using WelraTro.Toolkit.Collections.Generic;
using WelraTro.Toolkit.Forms;

namespace WelraTro.Controls
{
    /// <summary>
    /// This form allows the user to configure the selected integration model, connection and company.
    /// </summary>
    public class SimpleConfigurationDialog : Form
    {
        /// <summary>
        /// Each WaitCursor call is paired with a DefaultCursor call; UpdateUI requires the stack to
        /// be empty, so OK stays disabled while any load is still running.
        /// </summary>
        private readonly UIHelper.CursorStack _cursorStack;
        /// <summary>
        /// May be null; Load and UpdateUI check for this before using it.
        /// </summary>
        private readonly ISimpleConfigurationViewModel _viewModel;
        private System.ComponentModel.IContainer components;
        private Panel commandPanel;
        private Button m_cancel;
        private Button m_ok;
        private ListHeader listHeader;
        protected Label label8;
        protected ComboBox m_integrations;
        protected Label label9;
        protected ComboBox m_connections;
        protected Label label7;
        protected ComboBox m_companies;


        public SimpleConfigurationDialog(ISimpleConfigurationViewModel viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
            _cursorStack = new UIHelper.CursorStack(this);
            listHeader.Image = Resources.Img_server_32;
        }


        /// <summary>
        /// Simply exposes the Enabled state of the model list; the attribute only tells the
        /// designer that true is the default.
        /// </summary>
        [DefaultValue(true)]
        public bool AllowModelChange
        {
            get { return m_integrations.Enabled; }
            set { m_integrations.Enabled = value; }
        }


        /// <summary>
        /// Precondition: the change handlers are attached, as the designer and a previous Init
        /// leave them, because they are detached here and reattached at the end.
        /// </summary>
        private async Task Init()
        {
            // Called first so OK is disabled while loading, since Load has already pushed the wait
            // cursor.
            UpdateUI();

            var integrations = (await _viewModel.GetIntegrationModelsAsync()).ToArray();
            // With no models an error is shown and the lists are left unbound.
            if (integrations.Length == 0)
            {
                MsgBox.ErrorBox(this, Resources.NoIntegrationModels);
                return;
            }

            // pause events
            m_integrations.SelectedValueChanged -= m_integrations_SelectedValueChanged;
            m_connections.SelectedValueChanged -= m_connections_SelectedValueChanged;
            m_companies.SelectedValueChanged -= m_companies_SelectedValueChanged;

            // reset
            m_companies.DataSource = null;
            m_connections.DataSource = null;
            m_integrations.DataSource = null;

            // setup the integrations list
            m_integrations.DisplayMember = "Name";
            m_integrations.ValueMember = "Value";
            m_integrations.DataSource = integrations;
            // Binding a data source selects the first item, so the selection is cleared and only
            // set from the view model's saved model.
            m_integrations.SelectedIndex = -1;
            // Guid.Empty means no saved model; the lists then stay unselected until the final step
            // below.
            if (_viewModel.SelectedModel != Guid.Empty)
            {
                // set the selected integration model
                var found = m_integrations.Items.AsEnumerable<NameValueItem>()
                    .IndexOf(i => (Guid) ((NameValueItem<Object>) i).Value == _viewModel.SelectedModel);
                // A saved model missing from the list is reported as an error and the restore
                // stops here.
                if (found < 0)
                {
                    MsgBox.ErrorBox(this, Resources.ModelNotFoundError);
                    return;
                }

                // With the handlers detached this does not write back to the view model, which
                // already holds the same model that RefreshConnections reads next.
                m_integrations.SelectedIndex = found;

                // setup the connections list
                await RefreshConnections();

                // set the selected connection
                if (_viewModel.SelectedConnection == Guid.Empty)
                {
                    m_connections.SelectedIndex = -1;
                }
                else
                {
                    found = m_connections.Items.AsEnumerable<NameValueItem>()
                        .IndexOf(i => (Guid) ((NameValueItem<Object>) i).Value == _viewModel.SelectedConnection);
                    // A saved connection no longer offered is cleared in the view model, so the
                    // configuration is no longer complete.
                    if (found < 0)
                    {
                        // connection no longer exists
                        m_connections.SelectedIndex = -1;
                        _viewModel.SelectedConnection = Guid.Empty;
                    }
                    else
                    {
                        m_connections.SelectedIndex = found;

                        // setup the companies list
                        await RefreshCompanies();
                        // Clears the first item that binding selected, so only a saved company
                        // ends up selected.
                        m_companies.SelectedIndex = -1;

                        // set the selected company
                        if (!string.IsNullOrEmpty(_viewModel.SelectedCompany))
                        {
                            found = m_companies.Items.AsEnumerable<NameValueItem>()
                                .IndexOf(i => (string) ((NameValueItem<Object>) i).Value == _viewModel.SelectedCompany);
                            // A saved company no longer offered is cleared by setting it to null.
                            if (found < 0)
                            {
                                // company no longer exists
                                m_companies.SelectedIndex = -1;
                                _viewModel.SelectedCompany = null;
                            }
                            else
                            {
                                m_companies.SelectedIndex = found;
                            }
                        }
                    }
                }
            }

            // From here on, selection changes update the view model and load dependent lists
            // again.
            m_integrations.SelectedValueChanged += m_integrations_SelectedValueChanged;
            m_connections.SelectedValueChanged += m_connections_SelectedValueChanged;
            m_companies.SelectedValueChanged += m_companies_SelectedValueChanged;

            // For an incomplete configuration, the first item is picked at each level still
            // unselected; because the handlers are attached, each such selection runs its handler,
            // which updates the view model and may start loading the next list.
            if (!_viewModel.IsConfigurationComplete)
            {
                if (m_integrations.SelectedIndex == -1 && m_integrations.Items.Count > 0)
                    m_integrations.SelectedIndex = 0;
                if (m_connections.SelectedIndex == -1 && m_connections.Items.Count > 0)
                    m_connections.SelectedIndex = 0;
                if (m_companies.SelectedIndex == -1 && m_companies.Items.Count > 0)
                    m_companies.SelectedIndex = 0;
            }
        }


        /// <summary>
        /// Companies are cleared as well because they belong to the previous connection; the list
        /// is fetched for the model currently held by the view model.
        /// </summary>
        private async Task RefreshConnections()
        {
            // reset
            m_companies.DataSource = null;
            m_connections.DataSource = null;

            // setup the connections list
            var connections = (await _viewModel.GetSystemConnectionsAsync(_viewModel.SelectedModel)).ToArray();
            // Items are bound through their Name and Value properties, the same Value that Init
            // and the handlers read back.
            m_connections.DisplayMember = "Name";
            m_connections.ValueMember = "Value";
            m_connections.DataSource = connections;
        }


        /// <summary>
        /// Fetches companies for the connection currently held by the view model.
        /// </summary>
        private async Task RefreshCompanies()
        {
            // reset
            m_companies.DataSource = null;

            // setup the companies list
            var connections = (await _viewModel.GetCompaniesAsync(_viewModel.SelectedConnection)).ToArray();
            m_companies.DisplayMember = "Name";
            m_companies.ValueMember = "Value";
            m_companies.DataSource = connections;
        }


        #region Event Handlers

        /// <summary>
        /// Init is called before FailSafeMethodAsync receives its task, so loading starts at once;
        /// the cursor is popped before UpdateUI so OK can become enabled.
        /// </summary>
        private async void SimpleConfigurationDialog_Load(object sender, EventArgs e)
        {
            _cursorStack.WaitCursor();

            if (_viewModel != null)
                await UIHelper.FailSafeMethodAsync(this, Resources.ServerError, Init());

            _cursorStack.DefaultCursor();
            UpdateUI();
        }


        /// <summary>
        /// The result is set to Cancel first and becomes OK only after SaveConfiguration returns;
        /// the designer also gives this button the OK result.
        /// </summary>
        private void m_ok_Click(object sender, EventArgs e)
        {
            _cursorStack.WaitCursor();
            DialogResult = DialogResult.Cancel;
            UIHelper.FailSafeMethod(this, Resources.ServerError, () =>
            {
                _viewModel.SaveConfiguration();
                DialogResult = DialogResult.OK;
            });
            _cursorStack.DefaultCursor();
        }

        #endregion


        /// <summary>
        /// An empty selection yields a null SelectedValue, which maps to Guid.Empty and skips
        /// loading connections.
        /// </summary>
        private async void m_integrations_SelectedValueChanged(object sender, EventArgs e)
        {
            _viewModel.SelectedModel = (Guid) (m_integrations.SelectedValue ?? Guid.Empty);

            if (_viewModel.SelectedModel != System.Guid.Empty)
            {
                _cursorStack.WaitCursor();
                await UIHelper.FailSafeMethodAsync(this, Resources.ServerError, RefreshConnections());
                _cursorStack.DefaultCursor();
            }

            UpdateUI();
        }

        private async void m_connections_SelectedValueChanged(object sender, EventArgs e)
        {
            // The model is copied from the list as well, so the view model matches what is shown
            // before companies are loaded.
            _viewModel.SelectedModel = (Guid) m_integrations.SelectedValue;
            _viewModel.SelectedConnection = (Guid) (m_connections.SelectedValue ?? Guid.Empty);

            if (_viewModel.SelectedConnection != Guid.Empty)
            {
                _cursorStack.WaitCursor();
                await UIHelper.FailSafeMethodAsync(this, Resources.ServerError, RefreshCompanies());
                _cursorStack.DefaultCursor();
            }

            UpdateUI();
        }


        /// <summary>
        /// All three selections are copied so the view model holds the full visible combination
        /// before UpdateUI checks completeness.
        /// </summary>
        private void m_companies_SelectedValueChanged(object sender, EventArgs e)
        {
            _viewModel.SelectedModel = (Guid) m_integrations.SelectedValue;
            _viewModel.SelectedConnection = (Guid) m_connections.SelectedValue;
            _viewModel.SelectedCompany = (string) m_companies.SelectedValue;
            UpdateUI();
        }


        /// <summary>
        /// For example, after a company is chosen while a connection load still holds the wait
        /// cursor, OK stays disabled until that load pops it.
        /// </summary>
        private void UpdateUI()
        {
            m_ok.Enabled = _viewModel != null && _viewModel.IsConfigurationComplete && _cursorStack.IsEmpty;
        }


        #region Windows Form Designer generated code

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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(SimpleConfigurationDialog));
            this.label8 = new System.Windows.Forms.Label();
            this.m_integrations = new System.Windows.Forms.ComboBox();
            this.label9 = new System.Windows.Forms.Label();
            this.m_connections = new System.Windows.Forms.ComboBox();
            this.label7 = new System.Windows.Forms.Label();
            this.m_companies = new System.Windows.Forms.ComboBox();
            var panel1 = new System.Windows.Forms.Panel();
            this.commandPanel = new System.Windows.Forms.Panel();
            this.m_cancel = new System.Windows.Forms.Button();
            this.m_ok = new System.Windows.Forms.Button();
            this.listHeader = new WelraTro.Controls.ListHeader();
            panel1.SuspendLayout();
            this.commandPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            panel1.BackColor = System.Drawing.SystemColors.Window;
            panel1.Controls.Add(this.label8);
            panel1.Controls.Add(this.m_integrations);
            panel1.Controls.Add(this.label9);
            panel1.Controls.Add(this.m_connections);
            panel1.Controls.Add(this.label7);
            panel1.Controls.Add(this.m_companies);
            resources.ApplyResources(panel1, "panel1");
            panel1.Name = "panel1";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // m_integrations
            // 
            resources.ApplyResources(this.m_integrations, "m_integrations");
            this.m_integrations.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_integrations.FormattingEnabled = true;
            this.m_integrations.Name = "m_integrations";
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // m_connections
            // 
            resources.ApplyResources(this.m_connections, "m_connections");
            this.m_connections.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_connections.FormattingEnabled = true;
            this.m_connections.Name = "m_connections";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // m_companies
            // 
            resources.ApplyResources(this.m_companies, "m_companies");
            this.m_companies.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_companies.FormattingEnabled = true;
            this.m_companies.Name = "m_companies";
            // 
            // commandPanel
            // 
            this.commandPanel.BackColor = System.Drawing.SystemColors.Control;
            this.commandPanel.Controls.Add(this.m_cancel);
            this.commandPanel.Controls.Add(this.m_ok);
            resources.ApplyResources(this.commandPanel, "commandPanel");
            this.commandPanel.Name = "commandPanel";
            // 
            // m_cancel
            // 
            resources.ApplyResources(this.m_cancel, "m_cancel");
            this.m_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_cancel.Name = "m_cancel";
            this.m_cancel.UseVisualStyleBackColor = true;
            // 
            // m_ok
            // 
            resources.ApplyResources(this.m_ok, "m_ok");
            this.m_ok.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_ok.Name = "m_ok";
            this.m_ok.UseVisualStyleBackColor = true;
            this.m_ok.Click += new System.EventHandler(this.m_ok_Click);
            // 
            // listHeader
            // 
            resources.ApplyResources(this.listHeader, "listHeader");
            this.listHeader.Image = null;
            this.listHeader.Name = "listHeader";
            this.listHeader.TabStop = false;
            // 
            // SimpleConfigurationDialog
            // 
            this.AcceptButton = this.m_ok;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.m_cancel;
            this.Controls.Add(panel1);
            this.Controls.Add(this.commandPanel);
            this.Controls.Add(this.listHeader);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SimpleConfigurationDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Load += new System.EventHandler(this.SimpleConfigurationDialog_Load);
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            this.commandPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
