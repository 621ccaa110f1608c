/*
 * Shows one referenced node as a header row (icon, caption, edit and delete buttons) above a
 * content panel, and resizes itself whenever children are added to or removed from that panel. On
 * load it resolves the node's caption from the context's metadata. The edit button opens an editor
 * for the expression set that contains the node; after a confirmed edit it saves the set,
 * refreshes subreport metadata and raises ExpressionsChanged. Context and NodeReference must be
 * set before the control loads, because SetCaption dereferences both.
 */
using System;
using System.Windows.Forms;
using Infragistics.Win.UltraWinExplorerBar;
using Infragistics.Win;
using System.ComponentModel;
using System.Drawing;
using WelraTro.Reporting;
using WelraTro.ReportDesigner.Shared;
using WelraTro.ReportDesigner.Shared.ViewModels.Windows;
using WelraTro.Reporting.Expressions;
using Infragistics.Shared;
using WelraTro.Reporting.Report;
using WelraTro.Controls.Configuration;
using WelraTro.Framework;
using WelraTro.Toolkit;
using WelraTro.Toolkit.Forms;

namespace WelraTro.Controls.Report
{
    public partial class FilterExpressionNodeControl : UserControl
    {
        /// <summary>
        /// Raised only after an expression set edit is saved, through OnTreesChanged.
        /// </summary>
        public event EventHandler ExpressionsChanged;

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ConfigurationContext Context { get; set; }

        /// <summary>
        /// Gets or sets the lookup invoker.
        /// </summary>
        /// <value>
        /// The lookup invoker.
        /// </value>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public GetLookup LookupInvoker { get; set; }


        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public NodeReference NodeReference { get; set; }

        public TableLayoutPanelEx TableLayoutPanel
        {
            get { return m_contentPanel; }
        }

        public string Caption
        {
            get { return m_nodePath.Text; }
            set { m_nodePath.Text = value; }
        }

        /// <summary>
        /// Picks the edit button's image and tooltip; when false, clicking edit on an expression
        /// node does nothing.
        /// </summary>
        public bool HasFilters { get; set; }

        public FilterExpressionNodeControl()
        {
            InitializeComponent();

            pictureBox1.Image = Resources.Img_branch_16;
        }


        #region Event Handlers

        private void FilterExpressionTreeControl_Load(object sender, EventArgs e)
        {
            SetCaption();
            DeleteButton.Appearance.Image = Resources.Img_cross_16;
            EditButton.Appearance.Image = HasFilters ? Resources.Img_document_edit_16 : Resources._16_Error;
            // This runs after SetCaption, so it replaces the enabled state SetCaption derived from
            // whether the node was found.
            EditButton.Enabled = !IsChartOfAccountsNode;
        }
        
        /// <summary>
        /// A null NodeReference counts as not matching, so the button stays enabled.
        /// </summary>
        private bool IsChartOfAccountsNode => NodeReference?.Path.StartsWith("{SOLRODORChartOfAccounts.") ?? false;

        private void EditButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Tree references raise here; the catch below logs the exception and shows it to
                // the user.
                if (NodeReference.Type == NodeReferenceType.Trees)
                    throw new NotSupportedException();

                if (NodeReference.Type == NodeReferenceType.Expressions && HasFilters)
                {
                    // The node's parent is cast to an expression set, so the whole set is edited
                    // rather than the single node.
                    var exs = (ExpressionSetNode)((ItemNode)Context.MetaInfoService.GetMetaInfo(Context.DataSource).GetExpressionNode(NodeReference.Path)).Parent;
                    var exsInfo = exs.ToInfo();
                    var exsEditor = new ExpressionsEditor(Context, exsInfo);

                    if (DialogResult.OK == exsEditor.ShowDialog(this))
                    {
                        // The edited set is stamped with the context's integration, connection and
                        // company before it is saved.
                        exsEditor.ExpressionSet.IntegrationName = Context.IntegrationName;
                        exsEditor.ExpressionSet.ConnectionId = Context.ConnectionId;
                        exsEditor.ExpressionSet.CompanyCode = Context.CompanyCode;

                        Context.ExpressionsService.SaveExpressionSet(exsEditor.ExpressionSet);
                        // Refreshed before SetCaption so the caption is read from the saved
                        // metadata.
                        Context.MetaInfoService.RefreshMetaInfo(Context.DataSource, MetaInfoTypes.Subreports);

                        OnTreesChanged();
                        SetCaption();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure in the handler, including a failed cast or the unsupported tree
                // case, ends here and leaves the control usable.
                EventLogger.LogError(ex.Message, 1001, ex);
                InfoBox.Show(this, ex);
            }
        }
        #endregion

        #region Private Methods
     
        private void SetCaption()
        {
            var resources = new ComponentResourceManager(typeof(FilterExpressionNodeControl));
            var node = Context.MetaInfoService.GetMetaInfo(Context.DataSource, MetaInfoTypes.WithExpressions).GetExpressionContainer(NodeReference);
            if (node != null)
            {
                Caption = node.Caption;
            }
            else
            {
                Caption = "<invalid>: " + NodeReference.Path;
            }
            ToolTip.SetToolTip(m_nodePath, NodeReference.Path);

            ToolTip.SetToolTip(EditButton, HasFilters ? resources.GetString("EditButton.ToolTip") : resources.GetString("ErrorButton.Tooltip"));
            EditButton.Enabled = node != null;
        }

        private void OnTreesChanged()
        {
            if (ExpressionsChanged != null) ExpressionsChanged(this, EventArgs.Empty);
        }

    
        #endregion

        /// <summary>
        /// Each child adds its height plus an 8-pixel gap to the header height; for example, a
        /// 30-pixel header with children of 20 and 40 gives 30 + 28 + 48 = 106.
        /// </summary>
        private void m_contentPanel_ControlChanged(object sender, ControlEventArgs e)
        {
            int height = m_headerRow.Height;
            foreach (Control ctrl in m_contentPanel.Controls)
            {
                height += ctrl.Height + 8;
            }
            Height = height;
        }
    }
}
