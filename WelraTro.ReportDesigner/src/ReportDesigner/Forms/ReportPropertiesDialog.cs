/*
 * Edits a report definition header in a modal dialog. On load, header values fill the text boxes
 * and check boxes, with the stored password unscrambled. On OK, the values are trimmed where
 * needed and written back into the header. The version text must parse as a System.Version, or the
 * click shows an error and the dialog stays open.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using WelraTro.Reporting.Report.Definition;
using WelraTro.Reporting.Shared;
using WelraTro.Toolkit;
using WelraTro.Toolkit.Forms;

namespace WelraTro.ReportDesigner.Forms
{
    public class ReportPropertiesDialog : Form
    {
        /// <summary>
        /// Set once by the constructor, read by the Load handler and written by the OK handler.
        /// </summary>
        private readonly DefinitionHeader _header;

        #region Controls

        private IContainer components;
        private TextBox m_name;
        private TextBox m_desc;
        private TextBox m_author;
        private TextBox m_version;
        private TabControl m_tabControl;
        private TabPage tabPage1;

        private TextBox m_created;
        private Panel commandPanel;
        private Button m_cancel;
        private Button m_ok;
        private TextBox m_modified;
        private TabPage tabPage2;
        private TextBox m_password;
        private TabPage tabPage3;
        private CheckBox chkAddDetails;
        private CheckBox chkProtectNonInput;
        private CheckBox chkForceRefresh;
        private TabPage tabPage4;
        private CheckBox chkPreserveFormulas;
        private CheckBox chkReplaceIndirect;
        private Label lblPreserveFormulas;
        private Label lblReplaceIndirect;

        #endregion
        public ReportPropertiesDialog(DefinitionHeader header)
        {
            InitializeComponent();
            _header = header;
        }

        private void ReportPropertiesDialog_Load(object sender, EventArgs e)
        {
            m_name.Text = _header.Title;
            m_desc.Text = _header.Description;
            m_author.Text = _header.Author;
            m_version.Text = _header.Version;
            // Created and modified dates use the culture's full date, short time pattern; their
            // boxes are read-only and are never written back.
            m_created.Text = _header.DateCreated.ToString("f");
            m_modified.Text = _header.DateModified.ToString("f");
            // The header keeps the password scrambled; it is shown here in a masked box and
            // scrambled again on OK.
            m_password.Text = Crypto.Unscramble(_header.Password);
            chkForceRefresh.Checked = _header.ForceRefresh;
            chkProtectNonInput.Checked = _header.ProtectInput;
            chkAddDetails.Checked = _header.AddDetails;
            chkPreserveFormulas.Checked = _header.PreserveFormulas;
            chkReplaceIndirect.Checked = _header.ReplaceIndirect;
        }
        
        

        private void m_ok_Click(object sender, EventArgs e)
        {

            try
            {
                _header.Title = m_name.Text.Trim();
                _header.Description = m_desc.Text;
                _header.Author = m_author.Text.Trim();
                // Parsing then formatting normalizes the text: " 1.02 " becomes "1.2". Text with
                // fewer than two parts, such as "1", or non-numeric text throws here, and the
                // fields assigned above keep their new values.
                _header.Version = new Version(m_version.Text.Trim()).ToString();
                _header.Password = Crypto.Scramble(m_password.Text);
                _header.ForceRefresh = chkForceRefresh.Checked;
                _header.ProtectInput = chkProtectNonInput.Checked;
                _header.AddDetails = chkAddDetails.Checked;
                _header.PreserveFormulas = chkPreserveFormulas.Checked;
                _header.ReplaceIndirect = chkReplaceIndirect.Checked;
            }
            catch (Exception p)
            {
                InfoBox.Show(this, WelraTro.Framework.Resources.InvalidVersion, p);
                // The OK button's DialogResult would close the form; resetting it to None keeps
                // the dialog open for correction.
                this.DialogResult = DialogResult.None;
            }


        }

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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ReportPropertiesDialog));
            this.m_name = new System.Windows.Forms.TextBox();
            this.m_desc = new System.Windows.Forms.TextBox();
            this.m_author = new System.Windows.Forms.TextBox();
            this.m_version = new System.Windows.Forms.TextBox();
            this.m_tabControl = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.m_modified = new System.Windows.Forms.TextBox();
            this.m_created = new System.Windows.Forms.TextBox();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.m_password = new System.Windows.Forms.TextBox();
            this.tabPage4 = new System.Windows.Forms.TabPage();
            this.lblPreserveFormulas = new System.Windows.Forms.Label();
            this.chkPreserveFormulas = new System.Windows.Forms.CheckBox();
            this.lblReplaceIndirect = new System.Windows.Forms.Label();
            this.chkReplaceIndirect = new System.Windows.Forms.CheckBox();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.chkAddDetails = new System.Windows.Forms.CheckBox();
            this.chkProtectNonInput = new System.Windows.Forms.CheckBox();
            this.chkForceRefresh = new System.Windows.Forms.CheckBox();
            this.commandPanel = new System.Windows.Forms.Panel();
            this.m_cancel = new System.Windows.Forms.Button();
            this.m_ok = new System.Windows.Forms.Button();
            System.Windows.Forms.Label label1 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label2 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label3 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label4 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label5 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label6 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label7 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label8 = new System.Windows.Forms.Label();
            this.m_tabControl.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.tabPage4.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.commandPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(label3, "label3");
            label3.Name = "label3";
            // 
            // label4
            // 
            resources.ApplyResources(label4, "label4");
            label4.Name = "label4";
            // 
            // label5
            // 
            resources.ApplyResources(label5, "label5");
            label5.Name = "label5";
            // 
            // label6
            // 
            resources.ApplyResources(label6, "label6");
            label6.Name = "label6";
            // 
            // label7
            // 
            resources.ApplyResources(label7, "label7");
            label7.Name = "label7";
            // 
            // label8
            // 
            resources.ApplyResources(label8, "label8");
            label8.Name = "label8";
            // 
            // m_name
            // 
            resources.ApplyResources(this.m_name, "m_name");
            this.m_name.Name = "m_name";
            // 
            // m_desc
            // 
            resources.ApplyResources(this.m_desc, "m_desc");
            this.m_desc.Name = "m_desc";
            // 
            // m_author
            // 
            resources.ApplyResources(this.m_author, "m_author");
            this.m_author.Name = "m_author";
            // 
            // m_version
            // 
            resources.ApplyResources(this.m_version, "m_version");
            this.m_version.Name = "m_version";
            // 
            // m_tabControl
            // 
            resources.ApplyResources(this.m_tabControl, "m_tabControl");
            this.m_tabControl.Controls.Add(this.tabPage1);
            this.m_tabControl.Controls.Add(this.tabPage2);
            this.m_tabControl.Controls.Add(this.tabPage4);
            this.m_tabControl.Controls.Add(this.tabPage3);
            this.m_tabControl.Name = "m_tabControl";
            this.m_tabControl.SelectedIndex = 0;
            // 
            // tabPage1
            // 
            resources.ApplyResources(this.tabPage1, "tabPage1");
            this.tabPage1.Controls.Add(this.m_modified);
            this.tabPage1.Controls.Add(label6);
            this.tabPage1.Controls.Add(this.m_created);
            this.tabPage1.Controls.Add(label5);
            this.tabPage1.Controls.Add(label1);
            this.tabPage1.Controls.Add(this.m_version);
            this.tabPage1.Controls.Add(this.m_name);
            this.tabPage1.Controls.Add(label4);
            this.tabPage1.Controls.Add(this.m_desc);
            this.tabPage1.Controls.Add(this.m_author);
            this.tabPage1.Controls.Add(label2);
            this.tabPage1.Controls.Add(label3);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // m_modified
            // 
            resources.ApplyResources(this.m_modified, "m_modified");
            this.m_modified.Name = "m_modified";
            this.m_modified.ReadOnly = true;
            // 
            // m_created
            // 
            resources.ApplyResources(this.m_created, "m_created");
            this.m_created.Name = "m_created";
            this.m_created.ReadOnly = true;
            // 
            // tabPage2
            // 
            resources.ApplyResources(this.tabPage2, "tabPage2");
            this.tabPage2.Controls.Add(label8);
            this.tabPage2.Controls.Add(label7);
            this.tabPage2.Controls.Add(this.m_password);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // m_password
            // 
            resources.ApplyResources(this.m_password, "m_password");
            this.m_password.Name = "m_password";
            this.m_password.UseSystemPasswordChar = true;
            // 
            // tabPage4
            // 
            resources.ApplyResources(this.tabPage4, "tabPage4");
            this.tabPage4.Controls.Add(this.lblPreserveFormulas);
            this.tabPage4.Controls.Add(this.chkPreserveFormulas);
            this.tabPage4.Controls.Add(this.lblReplaceIndirect);
            this.tabPage4.Controls.Add(this.chkReplaceIndirect);
            this.tabPage4.Name = "tabPage4";
            this.tabPage4.UseVisualStyleBackColor = true;
            // 
            // lblPreserveFormulas
            // 
            resources.ApplyResources(this.lblPreserveFormulas, "lblPreserveFormulas");
            this.lblPreserveFormulas.Name = "lblPreserveFormulas";
            // 
            // chkPreserveFormulas
            // 
            resources.ApplyResources(this.chkPreserveFormulas, "chkPreserveFormulas");
            this.chkPreserveFormulas.Name = "chkPreserveFormulas";
            this.chkPreserveFormulas.UseVisualStyleBackColor = true;
            // 
            // lblReplaceIndirect
            // 
            resources.ApplyResources(this.lblReplaceIndirect, "lblReplaceIndirect");
            this.lblReplaceIndirect.Name = "lblReplaceIndirect";
            // 
            // chkReplaceIndirect
            // 
            resources.ApplyResources(this.chkReplaceIndirect, "chkReplaceIndirect");
            this.chkReplaceIndirect.Name = "chkReplaceIndirect";
            this.chkReplaceIndirect.UseVisualStyleBackColor = true;
            // 
            // tabPage3
            // 
            resources.ApplyResources(this.tabPage3, "tabPage3");
            this.tabPage3.Controls.Add(this.chkAddDetails);
            this.tabPage3.Controls.Add(this.chkProtectNonInput);
            this.tabPage3.Controls.Add(this.chkForceRefresh);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // chkAddDetails
            // 
            resources.ApplyResources(this.chkAddDetails, "chkAddDetails");
            this.chkAddDetails.Checked = true;
            this.chkAddDetails.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkAddDetails.Name = "chkAddDetails";
            this.chkAddDetails.UseVisualStyleBackColor = true;
            // 
            // chkProtectNonInput
            // 
            resources.ApplyResources(this.chkProtectNonInput, "chkProtectNonInput");
            this.chkProtectNonInput.Checked = true;
            this.chkProtectNonInput.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkProtectNonInput.Name = "chkProtectNonInput";
            this.chkProtectNonInput.UseVisualStyleBackColor = true;
            // 
            // chkForceRefresh
            // 
            resources.ApplyResources(this.chkForceRefresh, "chkForceRefresh");
            this.chkForceRefresh.Name = "chkForceRefresh";
            this.chkForceRefresh.UseVisualStyleBackColor = true;
            // 
            // commandPanel
            // 
            resources.ApplyResources(this.commandPanel, "commandPanel");
            this.commandPanel.BackColor = System.Drawing.SystemColors.Control;
            this.commandPanel.Controls.Add(this.m_cancel);
            this.commandPanel.Controls.Add(this.m_ok);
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
            // ReportPropertiesDialog
            // 
            this.AcceptButton = this.m_ok;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.m_cancel;
            this.Controls.Add(this.commandPanel);
            this.Controls.Add(this.m_tabControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ReportPropertiesDialog";
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.ReportPropertiesDialog_Load);
            this.m_tabControl.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            this.tabPage4.ResumeLayout(false);
            this.tabPage4.PerformLayout();
            this.tabPage3.ResumeLayout(false);
            this.tabPage3.PerformLayout();
            this.commandPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
