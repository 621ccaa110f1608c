/*
 * Hosts an editor for an expression set: an expression list on one side and, for the selected
 * expression, a metadata tree and a filter panel, with display-name and description boxes above.
 * Context must be set before Populate, which wires the list and filter panel, loads metadata into
 * the tree and copies the set's name and description into the text boxes. Edits in the text boxes,
 * the list or the filter panel all go through SetExpressionsUpdated, which raises
 * ExpressionsUpdated so the host learns the set changed. Selecting an expression node loads its
 * filter groups into the filter panel.
 */
using System;
using System.Windows.Forms;
using WelraTro.Reporting;
using WelraTro.ReportDesigner.Shared.ViewModels.Windows;
using System.ComponentModel;
using WelraTro.Controls.General;
using WelraTro.Controls.Report;

namespace WelraTro.Controls.Configuration
{
	public partial class ExpressionEditorControl : UserControl
	{
		#region PublicProperties
		/// <summary>
		/// Read from the list control, which is given the set in Populate.
		/// </summary>
		[Browsable(false)]
		public ExpressionSetInfo ExpressionSet { get { return m_expressionListControl.ExpressionSet; } }
		/// <summary>
		/// Last expression node picked in the list; it supplies the header text and name label.
		/// </summary>
		ExpressionNode _currentNode;

		public event ExpressionSetChangedEventHandler ExpressionsUpdated;

		#endregion
		#region Constructors
		public ExpressionEditorControl()
		{
			InitializeComponent();
		}
		#endregion

		#region PublicMethods

	    [Browsable(false)]
	    public ConfigurationContext Context { get; set;  }

	    public string VisibleNodePath { get; set; }

	    // Initialize prior to populating
		public void Populate(ExpressionSetInfo expressionSet)
		{
			// Context supplies the data source and metadata service used below, so Populate fails
			// early without it.
			if (Context == null)
				throw new InvalidOperationException("Context not set");

			// Handlers are detached while the boxes are filled, so loading the set's own values is
			// not reported as a user edit; they are attached again at the end.
			m_displayname.TextChanged -= new EventHandler(m_name_TextChanged);
			m_description.TextChanged -= new EventHandler(m_name_TextChanged);

			m_filtersPanel.Context = Context;

			m_expressionListControl.ExpressionsUpdated += new ExpressionSetChangedEventHandler(m_expressionListControl_ExpressionsUpdated);
			m_filtersPanel.FiltersChanged += new FiltersChangedEventHandler(m_filtersPanel_FiltersChanged);

			m_expressionSet = expressionSet;
			m_expressionListControl.SetupExpressionList(m_expressionSet);

			m_moduleTree.Collapsible = false;
			m_moduleTree.MaxGroupHeaders = 5;
			m_moduleTree.ModuleTreeFilter = ModuleTreeControl.NoMeasuresFilter;
			// The tree gets the data source's metadata cut to the TextOnly subset, with measures
			// filtered out.
			m_moduleTree.SetMeta(Context.MetaInfoService.GetMetaInfo(Context.DataSource).GetSubset(MetaInfoTypes.TextOnly));

			m_displayname.Text = m_expressionSet.DisplayName;
			m_description.Text = m_expressionSet.Description;

			m_displayname.TextChanged += new EventHandler(m_name_TextChanged);
			m_description.TextChanged += new EventHandler(m_name_TextChanged);
		}
		#endregion

		#region PrivateProperties
		private ExpressionSetInfo m_expressionSet { get; set; }
		#endregion

		#region PrivateEventHandlers
		private void m_expressionListControl_SelectedNodeChanged(object sender, SelectedNodeChangedEventArgs e)
		{
			var node = e.Node as ExpressionNode;
			// Nodes that are not ExpressionNode leave the filter area and header unchanged.
			if (node != null)
			{
				m_filterSplitContainer.Visible = true;
				_currentNode = node;
				// The panel is handed the node's FilterGroups, then Populate rebuilds its display
				// from them.
				m_filtersPanel.FilterGroups = node.FilterGroups;
				m_filtersPanel.Populate();
			    m_ExpressionGroupBox.Text = String.Format(Framework.Resources.KPIProperties, _currentNode.DisplayName);
			    m_Name.Text = _currentNode.Name;
			}
		}
		#endregion
		#region PrivateEventHandlers

		void m_expressionListControl_ExpressionsUpdated(object sender, ExpressionSetChangedEventArgs e)
		{
			this.SetExpressionsUpdated();
		}
		private void m_name_TextChanged(object sender, EventArgs e)
		{
			// Only a real difference from the stored values writes them back and raises the event.
			if (m_expressionSet.DisplayName != m_displayname.Text || m_expressionSet.Description != m_description.Text)
			{
				m_expressionSet.DisplayName = m_displayname.Text;
				m_expressionSet.Description = m_description.Text;
				SetExpressionsUpdated();
			}
		}
		#endregion
		#region PrivateMethods
		private void SetExpressionsUpdated()
		{
			if (ExpressionsUpdated != null)
				ExpressionsUpdated(this, new ExpressionSetChangedEventArgs());
		}
		private void m_filtersPanel_FiltersChanged(object sender, FiltersChangedEventArgs e)
		{
			this.SetExpressionsUpdated();
		}
		/// <summary>
		/// Overload for ParametersChanged, which the designer wires to this same name; parameter
		/// changes are reported like filter changes.
		/// </summary>
		private void m_filtersPanel_FiltersChanged(object sender, ParametersChangedEventArgs e)
		{
			this.SetExpressionsUpdated();
		}
		#endregion
	}

	public class ExpressionSetChangedEventArgs : EventArgs
	{
		public ExpressionSetChangedEventArgs()
		{
		}
	}

	/// <summary>
	/// Plain bag of fields; this control reads only DataSource and MetaInfoService itself and hands
	/// the whole context to the filter panel.
	/// </summary>
	public class ConfigurationContext
	{
		public Guid ReportId;
		public string DataSource;
		public string IntegrationName;
		public Guid ConnectionId;
		public string CompanyCode;
		public IMetaInfoService MetaInfoService;
		public IExpressionManagementService ExpressionsService;
		public IKpiManagementService KpiService;
		public WelraTro.Toolkit.NameValueItem[] ExcelStyles;
	}
}
