/*
 * A modal settings dialog for the report designer that copies stored settings into its controls on
 * Load and writes them back when OK is clicked. All settings are reached through the designer
 * application looked up by the window handle given to the constructor. Two CheckedChanged handlers
 * tie options together: AutoConnect forces and locks AutoStart, and ShowSQL forces ShowRQL. On OK
 * the service address is saved as either a portal address or a repository server. If the service
 * changed while connected, the active report is torn down and may be restarted, and then the
 * virtual OnOK hook decides whether the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using WelraTro.ReportDesigner.Shared;
using WelraTro.Toolkit;
using WelraTro.Toolkit.Forms;
using WelraTro.ReportDesigner.Shared.ViewModels;
using WelraTro.ReportPlayer;
using WelraTro.Framework;
using WelraTro.Controls;
using WelraTro.ReportDesigner;
using Infragistics.Win;

namespace WelraTro.ReportDesigner.Forms
{
  /// <summary>
  /// Most controls are protected internal so derived dialogs can read and set them alongside the
  /// settings handled here.
  /// </summary>
  public class OptionsDialog : Form
  {
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Panel commandPanel;
    private System.Windows.Forms.Button _cancel;
    private System.Windows.Forms.Button _ok;
    protected internal System.Windows.Forms.CheckBox _insertHeaders;
    /// <summary>
    /// The designer gives this track bar the range -2 to 0 with LargeChange 1, so it has three
    /// positions.
    /// </summary>
    protected internal System.Windows.Forms.TrackBar _createGroupOption;
    protected internal System.Windows.Forms.Label _createGroupDetails;
    protected internal System.Windows.Forms.Label _createGroupTitle;
    protected internal System.Windows.Forms.TabPage _tabApp;
    protected internal System.Windows.Forms.Label _licensedCompany;
    protected internal Label _licensedTo;
    protected internal TabPage _tabMisc;
    /// <summary>
    /// Holds 300 from the designer until Load replaces it with the stored timeout; Maximum is
    /// 86400.
    /// </summary>
    protected internal NumericUpDown _timeout;
    protected internal CheckBox _showSQL;
    protected internal CheckBox _showRQL;
    protected internal Button _about;
    protected internal CheckBox _autoSignIn;
    protected internal CheckBox _excel2003;
    protected internal ComboBox _dictionary;
    protected internal TabPage _tabDesigner;
    protected internal TabControl _tabControl;
    protected internal GroupBox groupBox6;
    protected internal GroupBox groupBox8;
    protected internal GroupBox groupBox1;
    protected internal CheckBox _runMode;
    private PictureBox infoIcon;
    protected internal ComboBox _languages;
    protected internal CheckBox _autoConnect;
    protected internal CheckBox _autoStart;
    protected internal CheckBox _autoParameters;
    private FlowLayoutPanel flowLayoutPanel1;
    /// <summary>
    /// An editable combo with autocomplete from its items, so a typed address not in the history is
    /// allowed; Ok_Click reads Text, not the selected item.
    /// </summary>
    private ComboBox _serviceURL;
    protected internal CheckBox _showTooltips;

    /// <summary>
    /// Protected, so only derived dialogs create it; the handle is kept to look up the designer
    /// application.
    /// </summary>
    protected OptionsDialog(int hwnd)
    {
      // Must run first: it creates infoIcon and every other control used below.
      InitializeComponent();
      this.infoIcon.Image = Resources.information_24;
      this.Hwnd = hwnd;
    }

    /// <summary>
    /// Set once in the constructor; DesignerApp reads it on each access.
    /// </summary>
    public int Hwnd { get; }

    /// <summary>
    /// Looked up on every access and never cached, so each use reads the application registered for
    /// the current Hwnd.
    /// </summary>
    ReportDesignerApplication DesignerApp => Globals.GetDesignerApp(this.Hwnd);

    ReportingSettings ReportingSettings => this.DesignerApp.ReportingSettings;

    /// <summary>
    /// Used only by About_Click; Load and Ok_Click go through ReportingSettings.HistorySettings
    /// instead.
    /// </summary>
    HistorySettings HistorySettings => this.DesignerApp.HistorySettings;

    private void OptionsDialog_Load(object sender, EventArgs e)
    {
      // In the forms designer there is no registered application, so nothing is loaded.
      if (UIHelper.IsDesignMode(this))
        return;

      // Clearing first forces a rebind, because assigning the same list instance again would not
      // refresh the items.
      this._serviceURL.DataSource = null;
      this._serviceURL.DataSource = this.ReportingSettings.HistorySettings.ServiceHistory;
      this._serviceURL.SelectedItem = this.ReportingSettings.HistorySettings.CurrentService;

      // Must stay before the AutoConnect assignment: its CheckedChanged handler forces AutoStart
      // on, and a later write here would overwrite that.
      this._autoStart.Checked = this.ReportingSettings.AutoStart;
      this._autoConnect.Checked = this.ReportingSettings.AutoConnect;
      this._autoSignIn.Checked = this.ReportingSettings.HistorySettings.AutoConnect;
      this._showRQL.Checked = this.ReportingSettings.ShowRQL;
      // Set after ShowRQL because checking ShowSQL runs ShowSQL_CheckedChanged; stored ShowRQL
      // false with ShowSQL true ends with both boxes checked.
      this._showSQL.Checked = this.ReportingSettings.ShowSQL;
      // The stored timeout must lie within 0 to 86400, or NumericUpDown throws here.
      this._timeout.Value = (decimal)this.ReportingSettings.ExecuteTimeout;
      // Display and value members are set before DataSource so the binding uses them at once, and
      // SelectedValue below matches on the Value member.
      this._languages.DisplayMember = "Name";
      this._languages.ValueMember = "Value";
      this._languages.DataSource = ResourceUtils.GetAvailableLanguages();
      this._languages.SelectedValue = Settings.UICulture;
      // Falls back to the first entry when the stored culture is not listed; Ok_Click saves that
      // entry as null.
      if (this._languages.SelectedIndex < 0)
        this._languages.SelectedIndex = 0;
      this._licensedTo.Text = this.ReportingSettings.LicensedTo;
      this._licensedCompany.Text = this.ReportingSettings.LicensedCompany;

      // Without a started, connected application, the dictionary list is left unbound.
      if (this.DesignerApp.IsStarted && this.DesignerApp.IsConnected)
      {
        WelraTro.ReportPlayer.ReportManager currentManager = this.DesignerApp.CurrentManager;
        if (currentManager != null && currentManager.IsConnected)
        {
          this._dictionary.DisplayMember = "NativeName";
          this._dictionary.ValueMember = "CultureName";
          this._dictionary.DataSource = currentManager.ModelDictionaries;
          string currentDictionary = this.ReportingSettings.GetDictionary(currentManager.ReportModelId);
          // The stored value may be either a dictionary name or a culture name, compared
          // case-insensitively.
          this._dictionary.SelectedItem = currentManager.ModelDictionaries.FirstOrDefault((Func<TermDictionaryView, bool>)(i => string.Equals(i.Name, currentDictionary, StringComparison.CurrentCultureIgnoreCase) || string.Equals(i.CultureName, currentDictionary, StringComparison.CurrentCultureIgnoreCase)));
          // The emptiness check matters because setting SelectedIndex to 0 on an empty ComboBox
          // throws ArgumentOutOfRangeException.
          if (this._dictionary.SelectedIndex < 0 && !ArrayUtils.IsNullOrEmpty((System.Collections.IEnumerable)currentManager.ModelDictionaries))
            this._dictionary.SelectedIndex = 0;
          // The dictionary is only editable while a connected manager exists.
          this._dictionary.Enabled = true;
        }
      }
    }

    /// <summary>
    /// Async void click handler; failures are caught below so the cursor gets reset.
    /// </summary>
    private async void Ok_Click(object sender, EventArgs e)
    {
      // _ok carries DialogResult.OK from InitializeComponent, and WinForms applies that to the
      // form before Click handlers run, which is why the result is reset to None below.
      this.Cursor = Cursors.WaitCursor;
      // Held open until the work below has finished; set to OK only once it succeeds.
      this.DialogResult = DialogResult.None;

      try
      {
        // Index 0 maps to null, e.g. picking the first language clears the stored UI culture.
        Settings.UICulture = this._languages.SelectedIndex == 0 ? null : (string)this._languages.SelectedValue;
        this.ReportingSettings.AutoConnect = this._autoConnect.Checked;
        this.ReportingSettings.AutoStart = this._autoStart.Checked;
        this.ReportingSettings.HistorySettings.AutoConnect = this._autoSignIn.Checked;
        this.ReportingSettings.ShowRQL = this._showRQL.Checked;
        this.ReportingSettings.ShowSQL = this._showSQL.Checked;
        this.ReportingSettings.ExecuteTimeout = (int)this._timeout.Value;

        // Text that starts with lowercase "http" and contains "://" becomes the portal address;
        // anything else, including an empty string or an uppercase scheme, clears the portal and
        // is passed to SetRepositoryServer.
        string fullURL = this._serviceURL.Text.Trim();
        if (fullURL.StartsWith("http") && fullURL.Contains("://"))
        {
          WelraTro.ReportPlayer.ReportingSettings.PortalAddress = fullURL;
        }
        else
        {
          WelraTro.ReportPlayer.ReportingSettings.PortalAddress = null;
          WelraTro.ReportPlayer.Settings.SetRepositoryServer(fullURL, false);
        }

        // Compared before CurrentService is overwritten on the next line.
        var currentServiceChanged = this.ReportingSettings.HistorySettings.CurrentService != fullURL;
        // Stored even when empty, so an empty entry also counts as a change against a non-empty
        // previous service.
        this.ReportingSettings.HistorySettings.CurrentService = fullURL;

        // if service changed restart studio designer
        if (currentServiceChanged && this.DesignerApp.IsConnected)
        {
          // Order matters: the report is deactivated and the pane disconnected before the
          // application disconnects; the report restarts only when its definition has a file name.
          var excelContext = this.DesignerApp.CurrentManager.ExcelContext;
          // The cast throws if the manager is not a DesignEnvironment; the catch below then logs
          // it and keeps the dialog open.
          var environment = (DesignEnvironment)DesignerApp.GetManager(excelContext);
          await environment.MainPane.DeactivateReport();
          environment.ReportPane.Disconnect();
          this.DesignerApp.Disconnect();
          // A report without a file name stays deactivated after the reconnect.
          if (!string.IsNullOrWhiteSpace(environment.Definition.FileName))
            await environment.MainPane.StartReport(environment);
        }

        if (this.DesignerApp.IsConnected)
        {
          // The dictionary choice is saved per report model, and only while a connected manager
          // exists.
          WelraTro.ReportPlayer.ReportManager currentManager = this.DesignerApp.CurrentManager;
          // SelectedValue is null when nothing is selected, and null is then saved for this model.
          if (currentManager != null && currentManager.IsConnected)
            this.ReportingSettings.SetDictionary(currentManager.ReportModelId, (string)this._dictionary.SelectedValue);
        }

        // The dialog closes only when OnOK returns true; false keeps it open.
        if (this.OnOK())
          this.DialogResult = DialogResult.OK;
      }
      catch (Exception ex)
      {
        // Logged with event id 1001, then shown; the dialog stays open.
        WelraTro.Toolkit.EventLogger.LogError(ex.Message, 1001, ex);
        // The exception is shown over this dialog as owner.
        WelraTro.Toolkit.Forms.InfoBox.Show(this, ex);
        this.DialogResult = DialogResult.None;
      }
      // Reached after both success and a caught failure, so the wait cursor set at the start is
      // cleared either way.
      this.Cursor = Cursors.Default;
    }

    /// <summary>
    /// Hook for derived dialogs to apply extra settings; returning false cancels closing.
    /// </summary>
    protected virtual bool OnOK()
    {
      // The base dialog has nothing extra to apply and always allows closing.
      return true;
    }

    private void ShowSQL_CheckedChanged(object sender, EventArgs e)
    {
      // Showing SQL implies showing RQL; unchecking SQL leaves RQL as it is.
      if (!this._showSQL.Checked)
        return;
      // Checking RQL raises no handler here, so there is no loop back to SQL.
      this._showRQL.Checked = true;
    }

    private void About_Click(object sender, EventArgs e)
    {
      this.Cursor = Cursors.WaitCursor;
      // The returned result is unused; ShowDialog blocks until the About box closes, and only then
      // is the cursor restored.
      int num = (int)new AboutDialog()
      {
        // The assembly title goes through OEMReplace before it is shown; name and company come
        // from HistorySettings, not the license labels.
        Title = Settings.OEMReplace(WelraTro.Toolkit.AssemblyUtils.AssemblyTitle),
        UseCustomVersionFormat = true,
        LicensedTo = this.HistorySettings.CurrentUserDisplayName,
        Company = this.HistorySettings.CurrentTenant
      }.ShowDialog((IWin32Window)this);
      this.Cursor = Cursors.Default;
    }

    private void AutoConnect_CheckedChanged(object sender, EventArgs e)
    {
      // AutoConnect implies AutoStart, so AutoStart is forced on and locked while AutoConnect is
      // checked.
      if (!this._autoConnect.Checked)
      {
        // Unchecking AutoConnect only unlocks AutoStart and leaves it checked, so the user must
        // clear it separately.
        this._autoStart.Enabled = true;
      }
      else
      {
        this._autoStart.Checked = true;
        this._autoStart.Enabled = false;
      }
    }

    protected override void Dispose(bool disposing)
    {
      // components may be null when the designer added no components to it.
      if (disposing && this.components != null)
        this.components.Dispose();
      base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the control tree, applies the localized resource values and wires the ShowSQL,
    /// AutoConnect, About, OK and Load handlers. Layout stays suspended until every control is
    /// added. Labels and some group boxes are locals because nothing else refers to them.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof (OptionsDialog));
      this._licensedCompany = new System.Windows.Forms.Label();
      this._licensedTo = new System.Windows.Forms.Label();
      this._timeout = new System.Windows.Forms.NumericUpDown();
      this._showSQL = new System.Windows.Forms.CheckBox();
      this._showRQL = new System.Windows.Forms.CheckBox();
      this._serviceURL = new System.Windows.Forms.ComboBox();
      this._autoConnect = new System.Windows.Forms.CheckBox();
      this._autoStart = new System.Windows.Forms.CheckBox();
      this._autoSignIn = new System.Windows.Forms.CheckBox();
      this.infoIcon = new System.Windows.Forms.PictureBox();
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
      this._createGroupTitle = new System.Windows.Forms.Label();
      this._createGroupDetails = new System.Windows.Forms.Label();
      this._autoParameters = new System.Windows.Forms.CheckBox();
      this._createGroupOption = new System.Windows.Forms.TrackBar();
      this.groupBox6 = new System.Windows.Forms.GroupBox();
      this._excel2003 = new System.Windows.Forms.CheckBox();
      this._tabControl = new System.Windows.Forms.TabControl();
      this._tabDesigner = new System.Windows.Forms.TabPage();
      this._showTooltips = new System.Windows.Forms.CheckBox();
      this._runMode = new System.Windows.Forms.CheckBox();
      this.groupBox8 = new System.Windows.Forms.GroupBox();
      this._languages = new System.Windows.Forms.ComboBox();
      this._dictionary = new System.Windows.Forms.ComboBox();
      this._insertHeaders = new System.Windows.Forms.CheckBox();
      this._tabApp = new System.Windows.Forms.TabPage();
      this._about = new System.Windows.Forms.Button();
      this._tabMisc = new System.Windows.Forms.TabPage();
      this.commandPanel = new System.Windows.Forms.Panel();
      this._cancel = new System.Windows.Forms.Button();
      this._ok = new System.Windows.Forms.Button();
      System.Windows.Forms.Label label1 = new System.Windows.Forms.Label();
      System.Windows.Forms.GroupBox groupBox5 = new System.Windows.Forms.GroupBox();
      System.Windows.Forms.Label label5 = new System.Windows.Forms.Label();
      System.Windows.Forms.Label label4 = new System.Windows.Forms.Label();
      System.Windows.Forms.GroupBox groupBox3 = new System.Windows.Forms.GroupBox();
      System.Windows.Forms.Label label7 = new System.Windows.Forms.Label();
      System.Windows.Forms.Label label6 = new System.Windows.Forms.Label();
      System.Windows.Forms.Label label8 = new System.Windows.Forms.Label();
      System.Windows.Forms.Label label9 = new System.Windows.Forms.Label();
      System.Windows.Forms.GroupBox groupBox2 = new System.Windows.Forms.GroupBox();
      groupBox5.SuspendLayout();
      groupBox3.SuspendLayout();
      this._timeout.BeginInit();
      groupBox2.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize) this.infoIcon).BeginInit();
      this.groupBox1.SuspendLayout();
      this.flowLayoutPanel1.SuspendLayout();
      this._createGroupOption.BeginInit();
      this.groupBox6.SuspendLayout();
      this._tabControl.SuspendLayout();
      this._tabDesigner.SuspendLayout();
      this.groupBox8.SuspendLayout();
      this._tabApp.SuspendLayout();
      this._tabMisc.SuspendLayout();
      this.commandPanel.SuspendLayout();
      this.SuspendLayout();
      resources.ApplyResources((object) label1, "label1");
      label1.Name = "label1";
      resources.ApplyResources((object) groupBox5, "groupBox5");
      groupBox5.Controls.Add((System.Windows.Forms.Control) this._licensedCompany);
      groupBox5.Controls.Add((System.Windows.Forms.Control) this._licensedTo);
      groupBox5.Controls.Add((System.Windows.Forms.Control) label5);
      groupBox5.Controls.Add((System.Windows.Forms.Control) label4);
      groupBox5.Name = "groupBox5";
      groupBox5.TabStop = false;
      resources.ApplyResources((object) this._licensedCompany, "_licensedCompany");
      this._licensedCompany.Name = "_licensedCompany";
      resources.ApplyResources((object) this._licensedTo, "_licensedTo");
      this._licensedTo.Name = "_licensedTo";
      resources.ApplyResources((object) label5, "label5");
      label5.Name = "label5";
      resources.ApplyResources((object) label4, "label4");
      label4.Name = "label4";
      resources.ApplyResources((object) groupBox3, "groupBox3");
      groupBox3.Controls.Add((System.Windows.Forms.Control) label7);
      groupBox3.Controls.Add((System.Windows.Forms.Control) this._timeout);
      groupBox3.Controls.Add((System.Windows.Forms.Control) label6);
      groupBox3.Controls.Add((System.Windows.Forms.Control) this._showSQL);
      groupBox3.Controls.Add((System.Windows.Forms.Control) this._showRQL);
      groupBox3.Name = "groupBox3";
      groupBox3.TabStop = false;
      resources.ApplyResources((object) label7, "label7");
      label7.Name = "label7";
      resources.ApplyResources((object) this._timeout, "_timeout");
      this._timeout.Maximum = new Decimal(new int[4]
      {
        86400,
        0,
        0,
        0
      });
      this._timeout.Name = "_timeout";
      this._timeout.Value = new Decimal(new int[4]
      {
        300,
        0,
        0,
        0
      });
      resources.ApplyResources((object) label6, "label6");
      label6.Name = "label6";
      resources.ApplyResources((object) this._showSQL, "_showSQL");
      this._showSQL.Name = "_showSQL";
      this._showSQL.UseVisualStyleBackColor = true;
      this._showSQL.CheckedChanged += new System.EventHandler(this.ShowSQL_CheckedChanged);
      resources.ApplyResources((object) this._showRQL, "_showRQL");
      this._showRQL.Name = "_showRQL";
      this._showRQL.UseVisualStyleBackColor = true;
      resources.ApplyResources((object) label8, "label8");
      label8.Name = "label8";
      resources.ApplyResources((object) label9, "label9");
      label9.Name = "label9";
      resources.ApplyResources((object) groupBox2, "groupBox2");
      groupBox2.Controls.Add((System.Windows.Forms.Control) this._serviceURL);
      groupBox2.Name = "groupBox2";
      groupBox2.TabStop = false;
      resources.ApplyResources((object) this._serviceURL, "_serviceURL");
      this._serviceURL.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
      this._serviceURL.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
      this._serviceURL.FormattingEnabled = true;
      this._serviceURL.Name = "_serviceURL";
      resources.ApplyResources((object) this._autoConnect, "_autoConnect");
      this._autoConnect.Name = "_autoConnect";
      this._autoConnect.UseVisualStyleBackColor = true;
      this._autoConnect.CheckedChanged += new System.EventHandler(this.AutoConnect_CheckedChanged);
      resources.ApplyResources((object) this._autoStart, "_autoStart");
      this._autoStart.Name = "_autoStart";
      this._autoStart.UseVisualStyleBackColor = true;
      resources.ApplyResources((object) this._autoSignIn, "_autoSignIn");
      this._autoSignIn.Name = "_autoSignIn";
      this._autoSignIn.UseVisualStyleBackColor = true;
      resources.ApplyResources((object) this.infoIcon, "infoIcon");
      this.infoIcon.Name = "infoIcon";
      this.infoIcon.TabStop = false;
      resources.ApplyResources((object) this.groupBox1, "groupBox1");
      this.groupBox1.Controls.Add((System.Windows.Forms.Control) this.flowLayoutPanel1);
      this.groupBox1.Controls.Add((System.Windows.Forms.Control) this._autoParameters);
      this.groupBox1.Controls.Add((System.Windows.Forms.Control) this.infoIcon);
      this.groupBox1.Controls.Add((System.Windows.Forms.Control) label1);
      this.groupBox1.Controls.Add((System.Windows.Forms.Control) this._createGroupOption);
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.TabStop = false;
      resources.ApplyResources((object) this.flowLayoutPanel1, "flowLayoutPanel1");
      this.flowLayoutPanel1.Controls.Add((System.Windows.Forms.Control) this._createGroupTitle);
      this.flowLayoutPanel1.Controls.Add((System.Windows.Forms.Control) this._createGroupDetails);
      this.flowLayoutPanel1.Name = "flowLayoutPanel1";
      resources.ApplyResources((object) this._createGroupTitle, "_createGroupTitle");
      this._createGroupTitle.Name = "_createGroupTitle";
      resources.ApplyResources((object) this._createGroupDetails, "_createGroupDetails");
      this._createGroupDetails.Name = "_createGroupDetails";
      resources.ApplyResources((object) this._autoParameters, "_autoParameters");
      this._autoParameters.Name = "_autoParameters";
      this._autoParameters.UseVisualStyleBackColor = true;
      this._createGroupOption.BackColor = System.Drawing.SystemColors.Window;
      this._createGroupOption.LargeChange = 1;
      resources.ApplyResources((object) this._createGroupOption, "_createGroupOption");
      this._createGroupOption.Maximum = 0;
      this._createGroupOption.Minimum = -2;
      this._createGroupOption.Name = "_createGroupOption";
      this._createGroupOption.TickStyle = System.Windows.Forms.TickStyle.Both;
      resources.ApplyResources((object) this.groupBox6, "groupBox6");
      this.groupBox6.Controls.Add((System.Windows.Forms.Control) this._excel2003);
      this.groupBox6.Name = "groupBox6";
      this.groupBox6.TabStop = false;
      resources.ApplyResources((object) this._excel2003, "_excel2003");
      this._excel2003.Name = "_excel2003";
      this._excel2003.UseVisualStyleBackColor = true;
      resources.ApplyResources((object) this._tabControl, "_tabControl");
      this._tabControl.Controls.Add((System.Windows.Forms.Control) this._tabDesigner);
      this._tabControl.Controls.Add((System.Windows.Forms.Control) this._tabApp);
      this._tabControl.Controls.Add((System.Windows.Forms.Control) this._tabMisc);
      this._tabControl.Name = "_tabControl";
      this._tabControl.SelectedIndex = 0;
      this._tabDesigner.Controls.Add((System.Windows.Forms.Control) this._showTooltips);
      this._tabDesigner.Controls.Add((System.Windows.Forms.Control) this._runMode);
      this._tabDesigner.Controls.Add((System.Windows.Forms.Control) this.groupBox8);
      this._tabDesigner.Controls.Add((System.Windows.Forms.Control) this.groupBox1);
      this._tabDesigner.Controls.Add((System.Windows.Forms.Control) this._insertHeaders);
      resources.ApplyResources((object) this._tabDesigner, "_tabDesigner");
      this._tabDesigner.Name = "_tabDesigner";
      this._tabDesigner.UseVisualStyleBackColor = true;
      resources.ApplyResources((object) this._showTooltips, "_showTooltips");
      this._showTooltips.Name = "_showTooltips";
      this._showTooltips.UseVisualStyleBackColor = true;
      resources.ApplyResources((object) this._runMode, "_runMode");
      this._runMode.Name = "_runMode";
      this._runMode.UseVisualStyleBackColor = true;
      resources.ApplyResources((object) this.groupBox8, "groupBox8");
      this.groupBox8.Controls.Add((System.Windows.Forms.Control) label9);
      this.groupBox8.Controls.Add((System.Windows.Forms.Control) this._languages);
      this.groupBox8.Controls.Add((System.Windows.Forms.Control) label8);
      this.groupBox8.Controls.Add((System.Windows.Forms.Control) this._dictionary);
      this.groupBox8.Name = "groupBox8";
      this.groupBox8.TabStop = false;
      this._languages.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      resources.ApplyResources((object) this._languages, "_languages");
      this._languages.Name = "_languages";
      this._dictionary.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      resources.ApplyResources((object) this._dictionary, "_dictionary");
      this._dictionary.FormattingEnabled = true;
      this._dictionary.Name = "_dictionary";
      resources.ApplyResources((object) this._insertHeaders, "_insertHeaders");
      this._insertHeaders.Name = "_insertHeaders";
      this._insertHeaders.UseVisualStyleBackColor = true;
      this._tabApp.Controls.Add((System.Windows.Forms.Control) this._autoConnect);
      this._tabApp.Controls.Add((System.Windows.Forms.Control) groupBox2);
      this._tabApp.Controls.Add((System.Windows.Forms.Control) this._autoStart);
      this._tabApp.Controls.Add((System.Windows.Forms.Control) this._autoSignIn);
      this._tabApp.Controls.Add((System.Windows.Forms.Control) this._about);
      this._tabApp.Controls.Add((System.Windows.Forms.Control) groupBox5);
      resources.ApplyResources((object) this._tabApp, "_tabApp");
      this._tabApp.Name = "_tabApp";
      this._tabApp.UseVisualStyleBackColor = true;
      resources.ApplyResources((object) this._about, "_about");
      this._about.Name = "_about";
      this._about.UseVisualStyleBackColor = true;
      this._about.Click += new System.EventHandler(this.About_Click);
      this._tabMisc.Controls.Add((System.Windows.Forms.Control) this.groupBox6);
      this._tabMisc.Controls.Add((System.Windows.Forms.Control) groupBox3);
      resources.ApplyResources((object) this._tabMisc, "_tabMisc");
      this._tabMisc.Name = "_tabMisc";
      this._tabMisc.UseVisualStyleBackColor = true;
      this.commandPanel.BackColor = System.Drawing.SystemColors.Control;
      this.commandPanel.Controls.Add((System.Windows.Forms.Control) this._cancel);
      this.commandPanel.Controls.Add((System.Windows.Forms.Control) this._ok);
      resources.ApplyResources((object) this.commandPanel, "commandPanel");
      this.commandPanel.Name = "commandPanel";
      resources.ApplyResources((object) this._cancel, "_cancel");
      this._cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this._cancel.Name = "_cancel";
      this._cancel.UseVisualStyleBackColor = true;
      resources.ApplyResources((object) this._ok, "_ok");
      this._ok.DialogResult = System.Windows.Forms.DialogResult.OK;
      this._ok.Name = "_ok";
      this._ok.UseVisualStyleBackColor = true;
      this._ok.Click += new System.EventHandler(this.Ok_Click);
      this.AcceptButton = (System.Windows.Forms.IButtonControl) this._ok;
      resources.ApplyResources((object) this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.SystemColors.Window;
      this.CancelButton = (System.Windows.Forms.IButtonControl) this._cancel;
      this.Controls.Add((System.Windows.Forms.Control) this.commandPanel);
      this.Controls.Add((System.Windows.Forms.Control) this._tabControl);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = nameof (OptionsDialog);
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.Load += new System.EventHandler(this.OptionsDialog_Load);
      groupBox5.ResumeLayout(false);
      groupBox5.PerformLayout();
      groupBox3.ResumeLayout(false);
      groupBox3.PerformLayout();
      this._timeout.EndInit();
      groupBox2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize) this.infoIcon).EndInit();
      this.groupBox1.ResumeLayout(false);
      this.groupBox1.PerformLayout();
      this.flowLayoutPanel1.ResumeLayout(false);
      this.flowLayoutPanel1.PerformLayout();
      this._createGroupOption.EndInit();
      this.groupBox6.ResumeLayout(false);
      this.groupBox6.PerformLayout();
      this._tabControl.ResumeLayout(false);
      this._tabDesigner.ResumeLayout(false);
      this._tabDesigner.PerformLayout();
      this.groupBox8.ResumeLayout(false);
      this.groupBox8.PerformLayout();
      this._tabApp.ResumeLayout(false);
      this._tabApp.PerformLayout();
      this._tabMisc.ResumeLayout(false);
      this.commandPanel.ResumeLayout(false);
      this.ResumeLayout(false);
    }
  }
}
