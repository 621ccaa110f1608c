using System;
using System.Windows.Forms;
using Infragistics.Win.UltraWinExplorerBar;
using Infragistics.Win;
using WelraTro.Reporting;
using WelraTro.ReportDesigner.Shared;
using WelraTro.ReportDesigner.Shared.ViewModels.Windows;
using WelraTro.Reporting.Expressions;
using WelraTro.Controls.Configuration;
using WelraTro.Toolkit.Forms;
using WelraTro.Framework;
using Infragistics.Win.Misc;

namespace WelraTro.Controls.Report
{
    /// <summary>
    /// Holds one tree path. The constructor is internal, so only this assembly creates instances.
    /// </summary>
    public class ExpressionTreeNodeContext
    {
        public string TreeNodeReference { get; private set; }    

        /// <summary>
        /// Initializes a new instance of the <see cref="ExpressionTreeNodeContext"/> class.
        /// </summary>
        /// <param name="treePath">The tree path.</param>
        internal ExpressionTreeNodeContext(string treePath)
        {
            TreeNodeReference = treePath;
        }
    }

    public partial class FiltersBuilderDialog : Form
    {
        #region Properties

        public ConfigurationContext Context { get; set; }

        /// <summary>
        /// Sets the module tree filter.
        /// </summary>
        /// <value>The module tree filter.</value>
        public Predicate<ModuleNode> ModuleTreeFilter
        {
            set { m_moduleTree.ModuleTreeFilter = value; }
        }

        /// <summary>
        /// Gets or sets the visible node path.
        /// </summary>
        /// <value>The visible node path.</value>
        public static string VisibleNodePath
        {
            // Static, so every dialog instance shares it and a new dialog reopens at the last node
            // selected in any earlier one.
            get;
            set;
        }

        public ExpressionInfoGroupCollection FilterGroups
        {
            get { return m_filtersPanel.FilterGroups; }
            // Set only by the constructor. It may be null when the one-argument constructor is
            // used.
            private set { m_filtersPanel.FilterGroups = value; }
        }


        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="FiltersBuilderDialog"/> class.
        /// </summary>
        /// <param name="context">The configuration context.</param>
        public FiltersBuilderDialog(ConfigurationContext context)
            : this(context, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FiltersBuilderDialog"/> class.
        /// </summary>
        /// <param name="context">The configuration context.</param>
        /// <param name="filterGroups">The filter groups.</param>
        public FiltersBuilderDialog(ConfigurationContext context, ExpressionInfoGroupCollection filterGroups)
        {
            InitializeComponent();

            this.Context = context;
            FilterGroups = filterGroups;

            m_moduleTree.Collapsible = false;
            // The tree stays expanded and shows at most five group headers.
            m_moduleTree.MaxGroupHeaders = 5;
            // Every selection change overwrites the shared path.
            m_moduleTree.SelectedNodeChanged += (sender, e) => VisibleNodePath = m_moduleTree.VisibleNodePath;
        }

        #region Event Handlers

        private void FiltersBuilderDialog_Load(object sender, EventArgs e)
        {
            
            // Context must be non-null by Load. It can still be replaced through the property
            // after construction.
            m_filtersPanel.Context = Context;
            m_filtersPanel.Populate();

            // The remembered path is handed to the tree before SetMeta loads the module subset.
            m_moduleTree.VisibleNodePath = VisibleNodePath;
            m_moduleTree.SetMeta(Context.MetaInfoService.GetMetaInfo(Context.DataSource).GetSubset(MetaInfoTypes.Modules));
        }

        #endregion
        
    }
}
