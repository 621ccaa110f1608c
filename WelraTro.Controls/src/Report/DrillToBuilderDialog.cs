/*
 * Hosts a DrillToBuilderControl in a modal form with OK and Cancel buttons and passes it a
 * DrillToContext of configuration, fields, filter groups and a lookup delegate. The control is set
 * up from Context only when the form loads. OK closes the form only if the control accepts its
 * input.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using WelraTro.Toolkit;
using WelraTro.Controls.Configuration;
using WelraTro.Reporting;
using WelraTro.Reporting.Rql;

namespace WelraTro.Controls.Report
{
	public class DrillToContext
    {
		public ConfigurationContext ConfigurationContext;
        public AttributeInfoCollection Fields;
        public ExpressionInfoGroupCollection FilterGroups;
        public GetLookup LookupInvoker;
        public string Name { get; set; }
        public string ModuleHint { get; set; }
        /// <summary>
        /// Forwards to ConfigurationContext, so reading this while ConfigurationContext is null
        /// throws NullReferenceException.
        /// </summary>
        public string DataSource { get { return ConfigurationContext.DataSource; } }
        public IMetaInfoService MetaInfoService { get { return ConfigurationContext.MetaInfoService; } }
    }

	public class DrillToBuilderDialog : Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel m_commandPanel;
		private System.Windows.Forms.Button m_cancel;
		private System.Windows.Forms.Button m_ok;
		private DrillToBuilderControl m_drillToBuilder;
		private ListHeader m_listHeader;

		public DrillToContext Context { get; set; }
		/// <summary>
		/// Forwards subscriptions to the embedded builder control, which the constructor creates,
		/// so handlers attach directly to it.
		/// </summary>
		public event ParametersChangedEventHandler ParametersChanged
		{
			add
			{
				m_drillToBuilder.ParametersChanged += value;
			}
			remove
			{
				m_drillToBuilder.ParametersChanged -= value;
			}
		}

		public DrillToBuilderDialog(DrillToContext context)
		{
			InitializeComponent();
			m_listHeader.Image = WelraTro.Framework.Resources.Img_power_drill_32;
			Context = context;
		}

		private void DrillToBuilderDialog_Load(object sender, System.EventArgs e)
		{
			// Runs at Load rather than in the constructor, so a Context assigned after
			// construction but before showing is the one used.
			m_drillToBuilder.Init(Context);
		}

		private void m_ok_Click(object sender, EventArgs e)
		{
			// m_ok carries DialogResult.OK, which would close the form; resetting to None keeps it
			// open when the control rejects its input.
			if (!m_drillToBuilder.Accept())
			{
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DrillToBuilderDialog));
			this.m_commandPanel = new System.Windows.Forms.Panel();
			this.m_cancel = new System.Windows.Forms.Button();
			this.m_ok = new System.Windows.Forms.Button();
			this.m_drillToBuilder = new DrillToBuilderControl();
			this.m_listHeader = new ListHeader();
			this.m_commandPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_commandPanel
			// 
			this.m_commandPanel.BackColor = System.Drawing.SystemColors.Control;
			this.m_commandPanel.Controls.Add(this.m_cancel);
			this.m_commandPanel.Controls.Add(this.m_ok);
			resources.ApplyResources(this.m_commandPanel, "m_commandPanel");
			this.m_commandPanel.Name = "m_commandPanel";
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
			// m_drillToBuilder
			// 
			this.m_drillToBuilder.BackColor = System.Drawing.SystemColors.Window;
			resources.ApplyResources(this.m_drillToBuilder, "m_drillToBuilder");
			this.m_drillToBuilder.Name = "m_drillToBuilder";
			// 
			// m_listHeader
			// 
			this.m_listHeader.Cursor = System.Windows.Forms.Cursors.Default;
			resources.ApplyResources(this.m_listHeader, "m_listHeader");
			this.m_listHeader.Image = null;
			this.m_listHeader.MaximumSize = new System.Drawing.Size(0, 60);
			this.m_listHeader.MinimumSize = new System.Drawing.Size(160, 60);
			this.m_listHeader.Name = "m_listHeader";
			this.m_listHeader.TabStop = false;
			// 
			// DrillToBuilderDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.m_cancel;
			this.Controls.Add(this.m_drillToBuilder);
			this.Controls.Add(this.m_commandPanel);
			this.Controls.Add(this.m_listHeader);
			this.MinimizeBox = false;
			this.Name = "DrillToBuilderDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Load += new System.EventHandler(this.DrillToBuilderDialog_Load);
			this.m_commandPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
