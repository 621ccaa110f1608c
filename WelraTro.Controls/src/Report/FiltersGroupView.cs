/*
 * Read-only counterpart of FiltersGroup that renders each filter as one indented row of bold
 * labels inside a collapsible group. Populate stores the context, clears the rows and builds them.
 * Each row shows an optional logical operator, an optional opening parenthesis, the display name,
 * the localized operator, the condition text and an optional closing parenthesis.
 */
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using WelraTro.Controls.Configuration;
using WelraTro.CALSARIX.MetaProcessing;
using WelraTro.Reporting;
using WelraTro.Reporting.Rql;
using WelraTro.Toolkit;

namespace WelraTro.Controls.Report
{
	public class FiltersGroupView
		: UserControl
	{
		public FiltersGroupView()
		{
			this.InitializeComponent();

			//Remove the rows added during design time--not required, but might be considered helpful.
			m_contentPanel.RowCount = default(int);
			m_contentPanel.RowStyles.Clear();
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ConfigurationContext Context { get; set; }

		public string Caption
		{
			get
			{
				return this.m_ultraGroup.Text;
			}
			set
			{
				this.m_ultraGroup.Text = value;
			}
		}

		public bool Collapsed
		{
			get
			{
				return !this.m_ultraGroup.Expanded;
			}
			set
			{
				this.m_ultraGroup.Expanded = !value;
			}
		}

		public void Populate(ConfigurationContext context, ExpressionInfoCollection filters)
		{
			// Assigned before the rows are built, because AddControl resolves module names through
			// MetaInfo, which reads Context.
			this.Context = context;
			this.m_contentPanel.SuspendLayout();
			this.m_contentPanel.Controls.Clear();
			foreach (var info in filters)
			{
				this.AddControl(info);
			}
			this.m_contentPanel.ResumeLayout();
			this.Size = this.m_ultraGroup.PreferredSize;
		}

		WelraTro.ReportDesigner.Shared.ViewModels.Windows.MetaInfo MetaInfo => Context.MetaInfoService.GetMetaInfo(Context.DataSource);

		Label AddLabel(Panel panel, string text)
		{
			return this.AddLabel(panel, text, SystemColors.ControlText);
		}

		/// <summary>
		/// Every label is bold and auto-sized. Names and conditions use ControlText, while
		/// operators and parentheses are drawn in SteelBlue.
		/// </summary>
		Label AddLabel(Panel panel, string text, Color foreColor)
		{
			var label = new Label
			{
				AutoSize = true,
				ForeColor = foreColor,
				Font = new Font(this.Font, FontStyle.Bold),
				Text = text
			};
			panel.Controls.Add(label);
			return label;
		}

		void AddControl(ExpressionInfo info)
		{
			var module = MetaInfo.GetModuleInfo(info.UniqueName);
			// The left padding of 20 indents each row, and GrowAndShrink fits the panel to its
			// labels.
			var panel = new FlowLayoutPanelEx
			{
				AutoSize = true,
				AutoSizeMode = AutoSizeMode.GrowAndShrink,
				Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
				Padding = new Padding(20, 0, 6, 0)
			};
			string displayName = module == null ? info.UniqueName : module.GetDisplayName();
			var foreColor = Color.SteelBlue;
			// A filter whose logical operator is None gets no connector label.
			if (info.LogicalOperator != RqlLogicalOperator.None)
			{
				// LocalizeEnum is given a one-element array, and the Name of its first item is
				// used as the display text.
				this.AddLabel(panel, ((NameValueItem<object>)Localizer.LocalizeEnum(new System.Enum[] { info.LogicalOperator }).First()).Name, foreColor);
			}

			// HasFlag is checked separately for each side, so one filter can show both
			// parentheses.
			if (info.Parenthesis.HasFlag(RqlParenthesis.Left))
			{
				this.AddLabel(panel, "(", foreColor);
			}

			var name = this.AddLabel(panel, displayName);
			// For example, display name "Region" and unique name "[Geo].[Region]" give "Region
			// ([Geo].[Region])".
			string toolTipText = $"{displayName} ({info.UniqueName})";
			this.m_toolTip.SetToolTip(name, toolTipText);
			this.m_toolTip.SetToolTip(panel, toolTipText);

			this.AddLabel(panel, ((NameValueItem<object>)Localizer.LocalizeEnum(new System.Enum[] { info.Operator }).First()).Name, foreColor);

			this.AddLabel(panel, info.Condition);

			if (info.Parenthesis.HasFlag(RqlParenthesis.Right))
			{
				this.AddLabel(panel, ")", foreColor);
			}

			this.m_contentPanel.Controls.Add(panel);
		}

		void m_ultraGroup_ExpandedStateChanged(object sender, System.EventArgs e)
		{
			// Same sizing rule as FiltersGroup: use the preferred size when expanded and the
			// group's own size when collapsed.
			if (this.m_ultraGroup.Expanded)
			{
				this.Size = this.m_ultraGroup.PreferredSize;
			}
			else
			{
				this.Size = this.m_ultraGroup.Size;
			}
		}

		void m_contentPanel_Resize(object sender, System.EventArgs e)
		{

		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FiltersGroupView));
			this.m_contentPanel = new WelraTro.Controls.TableLayoutPanelEx();
			this.m_ultraGroup = new Infragistics.Win.Misc.UltraExpandableGroupBox();
			this.m_toolTip = new System.Windows.Forms.ToolTip(this.components);
			Infragistics.Win.Misc.UltraExpandableGroupBoxPanel ultraExpandableGroupBoxPanel1 = new Infragistics.Win.Misc.UltraExpandableGroupBoxPanel();
			ultraExpandableGroupBoxPanel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_ultraGroup)).BeginInit();
			this.m_ultraGroup.SuspendLayout();
			this.SuspendLayout();
			// 
			// ultraExpandableGroupBoxPanel1
			// 
			ultraExpandableGroupBoxPanel1.Controls.Add(this.m_contentPanel);
			resources.ApplyResources(ultraExpandableGroupBoxPanel1, "ultraExpandableGroupBoxPanel1");
			ultraExpandableGroupBoxPanel1.Name = "ultraExpandableGroupBoxPanel1";
			// 
			// m_contentPanel
			// 
			resources.ApplyResources(this.m_contentPanel, "m_contentPanel");
			this.m_contentPanel.Name = "m_contentPanel";
			this.m_contentPanel.Resize += new System.EventHandler(this.m_contentPanel_Resize);
			// 
			// m_ultraGroup
			// 
			this.m_ultraGroup.BorderStyle = Infragistics.Win.Misc.GroupBoxBorderStyle.RoundedSolidBorder;
			this.m_ultraGroup.Controls.Add(ultraExpandableGroupBoxPanel1);
			resources.ApplyResources(this.m_ultraGroup, "m_ultraGroup");
			this.m_ultraGroup.ExpandedSize = new System.Drawing.Size(261, 41);
			this.m_ultraGroup.HeaderClickAction = Infragistics.Win.Misc.GroupBoxHeaderClickAction.Toggle;
			this.m_ultraGroup.Name = "m_ultraGroup";
			this.m_ultraGroup.UseAppStyling = false;
			this.m_ultraGroup.ExpandedStateChanged += new System.EventHandler(this.m_ultraGroup_ExpandedStateChanged);
			// 
			// m_toolTip
			// 
			this.m_toolTip.AutoPopDelay = 10000;
			this.m_toolTip.InitialDelay = 500;
			this.m_toolTip.ReshowDelay = 100;
			this.m_toolTip.ShowAlways = true;
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.m_ultraGroup);
			this.DoubleBuffered = true;
			this.Name = "FiltersGroupView";
			ultraExpandableGroupBoxPanel1.ResumeLayout(false);
			ultraExpandableGroupBoxPanel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_ultraGroup)).EndInit();
			this.m_ultraGroup.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion

		System.ComponentModel.IContainer components;
		Infragistics.Win.Misc.UltraExpandableGroupBox m_ultraGroup;
		TableLayoutPanelEx m_contentPanel;
		System.Windows.Forms.ToolTip m_toolTip;
	}
}
