/*
 * Lists drill-source filter conditions for a data source and copies the chosen condition into an
 * editable text box, whose text is the control's Expression. Populate fetches a DrillToContext
 * through the data manager and rebuilds the list with RefreshList. It then selects the row whose
 * condition equals the current Expression. Selection changes reach the text through
 * m_names_SelectedValueChanged and UpdateUI, and m_lockEvents blocks that path while the list is
 * rebound or the text is written. DataManager has to be set before Populate, which calls GetLookup
 * on it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using WelraTro.Reporting;
using WelraTro.ReportDesigner.Shared.ViewModels.Windows;
using WelraTro.Toolkit;
using WelraTro.Toolkit.Forms;

namespace WelraTro.Controls.Report
{
    /// <summary>
    /// Lists the drill-source filter conditions, grouped under headers for their modules, and shows
    /// the chosen condition as editable text.
    /// </summary>
    public class LookupDrillToControl : UserControl
    {
        private ILookupDataManager m_dataManager;
        /// <summary>
        /// Result of the last Populate. RefreshList reads its meta-info service, data source and
        /// filter groups.
        /// </summary>
        private DrillToContext m_context;
        /// <summary>
        /// Set while the list is rebound or the text is written, so SelectedValueChanged cannot
        /// overwrite the expression at those times.
        /// </summary>
        private bool m_lockEvents;

        private IContainer components;
        private TextBox m_value;
        private ListBox m_names;
        private PictureBox m_infoIcon;
        private PictureBox m_image;

        public LookupDrillToControl()
        {
            InitializeComponent();

            // Both images come from the shared framework resources rather than this control's
            // resource file.
            m_infoIcon.Image = WelraTro.Framework.Resources.information_24;
            m_image.Image = WelraTro.Framework.Resources.Img_power_drill_32;
        }

        /// <summary>
        /// The user can edit this text freely. Populate compares it with the list values to restore
        /// the selection.
        /// </summary>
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

        public void Populate(string uniqueName)
        {
            try
            {
                Cursor = Cursors.WaitCursor;

                // If the data manager returns a different type, the cast throws. The catch below
                // logs the error and shows it to the user.
                m_context = (DrillToContext)m_dataManager.GetLookup(new LookupDrillToContext(uniqueName), true);

                // Matching is by exact string. Headers carry an empty value, so an empty
                // Expression matches the first header.
                var selected = RefreshList()
                    .Where(item => (string)item.Value == Expression)
                    .FirstOrDefault();

                if (selected != null)
                {
                    // Events are unlocked by now, so this selection runs UpdateUI, which writes
                    // the same condition back into the text.
                    m_names.SelectedItem = selected;
                }
                else
                {
                    m_names.SelectedIndex = -1;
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
        /// Builds a header row for each filter group, followed by that group's drill-source
        /// filters, and binds the rows as Name/Value pairs. It returns the same list so Populate
        /// can search it. Example: group A with drill filters x and y, plus group B with none,
        /// gives [A, \tx, \ty, B].
        /// </summary>
        private List<NameValueItem> RefreshList()
        {
            // Binding a new DataSource changes the selection, which would otherwise run UpdateUI
            // partway through the rebuild.
            m_lockEvents = true;

            var mi = m_context.MetaInfoService.GetMetaInfo(m_context.DataSource);

            var items = new List<NameValueItem>();
            foreach (var group in m_context.FilterGroups)
            {
                // Header rows carry an empty value so that selecting them leaves the text
                // unchanged. Filter rows under them are indented with a tab.
                items.Add(new NameValueItem(mi.GetModuleInfo(@group.Name).GetDisplayName(), string.Empty));

                // Only filters whose conditions are drill sources are listed. A null condition is
                // skipped.
                items.AddRange(@group.Filters
                    .Where(f => f.Condition != null && ExpressionInfoExtensions.IsDrillSource(f.Condition))
                    .Select(f => new NameValueItem("\t" + mi.GetModuleInfo(f.UniqueName).GetDisplayName(), f.Condition)));
            }

            // DisplayMember and ValueMember are set before DataSource, so the binding uses them as
            // soon as the items arrive.
            m_names.DisplayMember = "Name";
            m_names.ValueMember = "Value";
            m_names.DataSource = items;

            m_lockEvents = false;
            return items;
        }

        /// <summary>
        /// Example: selecting the header A (value "") leaves the text as it was, while selecting
        /// \tx writes the condition of x.
        /// </summary>
        private void UpdateUI()
        {
            m_lockEvents = true;

            var selectedValue = m_names.SelectedValue;

            // No selection clears the text, but a header selection keeps it.
            if (selectedValue == null)
            {
                m_value.Text = null;
            }
            else if (selectedValue.ToString() != string.Empty)
            {
                m_value.Text = selectedValue.ToString();
            }

            m_lockEvents = false;
        }

        /// <summary>
        /// Any selection change, whether made by the user or by code, reaches UpdateUI unless
        /// m_lockEvents is set.
        /// </summary>
        private void m_names_SelectedValueChanged(object sender, EventArgs e)
        {
            if (m_lockEvents)
            {
                return;
            }
            UpdateUI();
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
        /// Text, positions and sizes come from the resource file. The only handler wired to code is
        /// the list's SelectedValueChanged.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(LookupDrillToControl));
            m_value = new TextBox();
            m_infoIcon = new PictureBox();
            m_names = new ListBox();
            m_image = new PictureBox();
            var panel2 = new Panel();
            var groupBox2 = new GroupBox();
            var label2 = new Label();
            var label1 = new Label();
            panel2.SuspendLayout();
            groupBox2.SuspendLayout();
            ((ISupportInitialize)m_infoIcon).BeginInit();
            ((ISupportInitialize)m_image).BeginInit();
            SuspendLayout();
            // 
            // panel2
            // 
            resources.ApplyResources(panel2, "panel2");
            panel2.Controls.Add(m_value);
            panel2.Name = "panel2";
            // 
            // m_value
            // 
            resources.ApplyResources(m_value, "m_value");
            m_value.Name = "m_value";
            // 
            // groupBox2
            // 
            resources.ApplyResources(groupBox2, "groupBox2");
            groupBox2.Controls.Add(m_infoIcon);
            groupBox2.Controls.Add(label2);
            groupBox2.Controls.Add(m_names);
            groupBox2.Controls.Add(label1);
            groupBox2.Controls.Add(m_image);
            groupBox2.Name = "groupBox2";
            groupBox2.TabStop = false;
            // 
            // m_infoIcon
            // 
            resources.ApplyResources(m_infoIcon, "m_infoIcon");
            m_infoIcon.Name = "m_infoIcon";
            m_infoIcon.TabStop = false;
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // m_names
            // 
            resources.ApplyResources(m_names, "m_names");
            m_names.FormattingEnabled = true;
            m_names.Name = "m_names";
            m_names.SelectedValueChanged += m_names_SelectedValueChanged;
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.ForeColor = Color.FromArgb(0, 42, 144);
            label1.Name = "label1";
            // 
            // m_image
            // 
            resources.ApplyResources(m_image, "m_image");
            m_image.Name = "m_image";
            m_image.TabStop = false;
            // 
            // LookupDrillToControl
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(groupBox2);
            Controls.Add(panel2);
            Name = "LookupDrillToControl";
            panel2.ResumeLayout(false);
            panel2.PerformLayout();
            groupBox2.ResumeLayout(false);
            groupBox2.PerformLayout();
            ((ISupportInitialize)m_infoIcon).EndInit();
            ((ISupportInitialize)m_image).EndInit();
            ResumeLayout(false);
        }
    }
}
