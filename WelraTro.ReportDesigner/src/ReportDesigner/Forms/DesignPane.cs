/*
 * Shows the design environment's metadata (parameters, expressions, KPIs and drill-tos) in a
 * module tree and routes the tree's manage actions to dialogs or panes. The constructor subscribes
 * to the environment's change events, and each handler reloads only its own branch of the tree.
 * Connect fills the tree and applies the saved group visibility, and Disconnect empties it. Manage
 * actions open modal dialogs owned by the Excel window and ask the environment to refresh a set
 * only when the dialog reports a change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using WelraTro.Controls;
using WelraTro.Controls.Configuration;
using WelraTro.Controls.Report;
using WelraTro.Reporting;
using WelraTro.Reporting.Report.Definition;
using WelraTro.ReportDesigner.Shared.ViewModels.Windows;
using WelraTro.ReportPlayer;
using Logger = WelraTro.ReportPlayer.Logger;
using WelraTro.Toolkit;
using WelraTro.Toolkit.Forms;
using WelraTro.Reporting.Rql;
using WelraTro.Framework;
using WelraTro.ReportDesigner.Shared;
using Resources = WelraTro.Framework.Resources;

namespace WelraTro.ReportDesigner.Forms
{
    public class DesignPane : UserControl
    {
        #region Private Members

        /// <summary>
        /// Supplied once by the constructor; every metadata read, settings lookup, dialog context
        /// and refresh goes through it.
        /// </summary>
        private readonly DesignEnvironment _environment;

        #endregion

        internal DesignPane(DesignEnvironment env)
        {
            InitializeComponent();
            _environment = env;
            _environment.ParametersChanged += EnvironmentParametersChanged;
            _environment.ExpressionsChanged += EnvironmentExpressionsChanged;
            _environment.KpisChanged += EnvironmentKpisChanged;
            _environment.DrillTosChanged += EnvironmentDrillTosChanged;
        }

        #region Public properties

        public bool ShowModulesTooltips
        {
            get { return _metaTree.ShowTooltips; }
            set { _metaTree.ShowTooltips = value; }
        }

        /// <summary>
        /// Projects the tree's current group visibility into ModuleSettings; the Select is lazy, so
        /// the tree is read when the caller enumerates, not when this method returns.
        /// </summary>
        public IEnumerable<ModuleSettings> GetModulesVisibility()
        {
            return _metaTree.GroupsVisibility.Select(i => new ModuleSettings
            {
                Key = i.Key,
                Visible = i.Visible
            });
        }

        #endregion

        #region Private Properties

        private IWin32Window ExcelWindow
        {
            get { return _environment.ExcelContext.ExcelWindow; }
        }

        /// <summary>
        /// The Excel window handle narrowed to int; it is the key for the Globals add-in lookup
        /// below and for the ribbon call that shows the parameters pane.
        /// </summary>
        private int Hwnd
        {
            get { return ExcelWindow.Handle.ToInt32(); }
        }

        private DesignerAddIn DesignerAddIn
        {
            get { return Globals.GetDesignerAddIn(Hwnd); }
        }

        #endregion

        #region Private Event Handlers

        /// <summary>
        /// Each handler re-reads GetMeta() rather than caching it, so the tree reflects the
        /// environment as it is when the event fires.
        /// </summary>
        private void EnvironmentDrillTosChanged(object sender, EventArgs e)
        {
            Logger.ReportingApp.LogEnter();
            _metaTree.SetDrillTos(_environment.GetMeta().DrillToDefinitions);
        }

        private void EnvironmentExpressionsChanged(object sender, EventArgs e)
        {
            Logger.ReportingApp.LogEnter();
            _metaTree.SetExpressions(_environment.GetMeta().Expressions);
        }

        private void EnvironmentKpisChanged(object sender, EventArgs e)
        {
            Logger.ReportingApp.LogEnter();
            _metaTree.SetKpis(_environment.GetMeta().Kpis);
        }

        private void EnvironmentParametersChanged(object sender, EventArgs e)
        {
            Logger.ReportingApp.LogEnter();
            _metaTree.SetParameters(_environment.GetMeta().Parameters);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Order matters: the groups are cleared and rebuilt from the metadata before the saved
        /// visibility is assigned, so the visibility lands on the freshly built groups rather than
        /// being wiped by ClearGroups.
        /// </summary>
        public void Connect()
        {
            ShowModulesTooltips = _environment.DesignerSettings.ShowModulesTooltips;
            _metaTree.ClearGroups();
            _metaTree.SetMeta(_environment.GetMeta());
            _metaTree.GroupsVisibility = _environment.DesignerApp.HistorySettings.ModelsHistory[_environment.ReportModelId].ModulesSettings.Select(i => new ModuleTreeControl.GroupVisibility { Key = i.Key, Visible = i.Visible }).ToArray();
            Show();
        }

        /// <summary>
        /// Only the tree is emptied; the environment event subscriptions stay in place.
        /// </summary>
        public void Disconnect()
        {
            _metaTree.ClearGroups();
        }

        /// <summary>
        /// Pairs each style's display name (NameLocal) with its value (Name). Any exception, such
        /// as having no active workbook, is logged as a warning, and the styles gathered so far are
        /// returned, so the array may be empty or partial but is never null.
        /// </summary>
        internal static NameValueItem[] GetExcelStyles()
        {
            // try getting styles from Excel
            var styles = new List<NameValueItem>();
            try
            {
                foreach (Microsoft.Office.Interop.Excel.Style item in Globals.ThisAddIn.Application.ActiveWorkbook.Styles)
                {
                    styles.Add(new DisplayNameValueItem(item.NameLocal, item.Name));
                }
            }
            catch (Exception ex)
            {
                Logger.ReportingApp.LogWarning(ex);
            }
            return styles.ToArray();
        }

        #endregion

        #region Action Pane Event Handlers

        /// <summary>
        /// Builds a configuration context carrying the primary integration name and the Excel
        /// styles, then shows the dialog modally. Expressions are refreshed only if the dialog
        /// reports that the set changed, so closing it without edits leaves the environment
        /// untouched.
        /// </summary>
        private void MetaTreeManageExpressionsClicked(object sender, EventArgs e)
        {
            DesignerAddIn.FailSafeMethod(() =>
            {
                var context = _environment.CreateConfigurationContext();
                var integrationId = _environment.Definition.PrimaryIntegrationName;
                context.ExcelStyles = GetExcelStyles();
                var expressionDialog = new ExpressionsDialog(context, integrationId);
                expressionDialog.ShowDialog(_environment.ExcelContext.ExcelWindow);
                if (expressionDialog.ExpressionSetChanged)
                {
                    _environment.RefreshExpressions();
                }
            });
        }

        /// <summary>
        /// Parameters have no dialog here: the ribbon shows the parameters pane for this window's
        /// handle, and the pane then gets focus. Unlike the other handlers, this one is not wrapped
        /// in FailSafeMethod.
        /// </summary>
        private void MetaTreeManageParametersClicked(object sender, EventArgs e)
        {
            Globals.MainRibbon.ShowParametersPane(true, Hwnd);
            this.DesignerAddIn.DesignerApp.ParametersPane.Focus();
        }

        /// <summary>
        /// Same flow as the expressions handler, but with KPIDialog, whose ExpressionSetChanged
        /// flag decides whether the KPIs are refreshed.
        /// </summary>
        private void MetaTreeManageKpIsClicked(object sender, EventArgs e)
        {
            DesignerAddIn.FailSafeMethod(() =>
            {
                var context = _environment.CreateConfigurationContext();
                var integrationId = _environment.Definition.PrimaryIntegrationName;
                context.ExcelStyles = GetExcelStyles();
                var kPIDialog = new KPIDialog(context, integrationId);
                kPIDialog.ShowDialog(_environment.ExcelContext.ExcelWindow);
                if (kPIDialog.ExpressionSetChanged)
                {
                    _environment.RefreshKpi();
                }
            });
        }

        /// <summary>
        /// Add only shows an information message and changes nothing. Edit and Delete act on the
        /// clicked node's name, and each refreshes the drill-tos only after the user confirms.
        /// </summary>
        private void MetaTreeManageDrillTosClicked(object sender, ManageDrillTosClickedEventArgs e)
        {
            DesignerAddIn.FailSafeMethod(() =>
            {
                switch (e.EditType)
                {
                    case EditType.Add:
                        MsgBox.InfoBox(_environment.ExcelContext.ExcelWindow, Resources.DefineDrillTo);
                        break;
                    case EditType.Edit:
                        var editContext = _environment.CreateDrillToContext(e.Node.Name);
                        var editDialog = new DrillToBuilderDialog(editContext);
                        if (editDialog.ShowDialog(_environment.ExcelContext.ExcelWindow) == DialogResult.OK)
                        {
                            // The node's old name is the key, while the new definition takes its
                            // name from the edited context, so a rename from A to B is passed as
                            // key A with a definition named B.
                            _environment.ModifyDrillTo(e.Node.Name, new DrillToDefinition(editContext.Name, editContext.Fields, editContext.FilterGroups) {ModuleHint = editContext.ModuleHint});
                            _environment.RefreshDrillTos();
                        }
                        break;
                    case EditType.Delete:
                        if (MsgBox.QuestionBox(this, string.Format(Resources.ConfirmDelete, e.Node.Name)) == DialogResult.Yes)
                        {
                            _environment.RemoveDrillTo(e.Node.Name);
                            _environment.RefreshDrillTos();
                        }
                        break;
                    default:
                        break;
                }
            });
        }

        /// <summary>
        /// Only drill-to nodes react to a double-click; they are sent down the Edit path of the
        /// drill-to handler, so double-click and Edit behave the same.
        /// </summary>
        private void MetaTreeNodeDoubleClicked(object sender, ModuleTreeNodeDoubleClickedEventArgs e)
        {
            DesignerAddIn.FailSafeMethod(() =>
            {
                if (e.Node is DrillToDefinitionNode)
                {
                    MetaTreeManageDrillTosClicked(sender, new ManageDrillTosClickedEventArgs(e.Node, EditType.Edit));
                }
            });
        }
        #endregion

        #region Component Designer generated code

        private System.ComponentModel.IContainer components;
        private ModuleTreeControl _metaTree;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(DesignPane));
            _metaTree = new ModuleTreeControl();
            SuspendLayout();
            // 
            // _metaTree
            // 
            _metaTree.Collapsible = false;
            resources.ApplyResources(_metaTree, "_metaTree");
            _metaTree.IconMode = default(ModuleTreeControl.TreeIconMode);
            _metaTree.Name = "_metaTree";
            _metaTree.NodeDoubleClicked += MetaTreeNodeDoubleClicked;
            _metaTree.ManageExpressionsClicked += MetaTreeManageExpressionsClicked;
            _metaTree.ManageParametersClicked += MetaTreeManageParametersClicked;
            _metaTree.ManageKPIsClicked += MetaTreeManageKpIsClicked;
            _metaTree.ManageDrillTosClicked += MetaTreeManageDrillTosClicked;
            // 
            // DesignPane
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(_metaTree);
            DoubleBuffered = true;
            Name = "DesignPane";
            ResumeLayout(false);
        }

        #endregion
    }
}
