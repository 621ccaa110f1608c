/*
 * Builds a filter area from dragged items and from a stored collection of filter groups and
 * expression references. Populate rebuilds everything from FilterGroups: each stored node
 * reference becomes a FilterExpressionNodeControl holding read-only FiltersGroup panels, then each
 * group with visible filters becomes an editable FiltersGroup. Drops add to that same state:
 * module and parameter drops add an Equal filter to the group named for the module, creating the
 * group and its panel on first use, while expression drops append a node reference. FiltersGroup
 * events are re-raised through FiltersChanged and ParametersChanged. Context must be set before
 * Populate or any drop, because all metadata comes from it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win.Misc;
using WelraTro.Controls.Configuration;
using WelraTro.Reporting;
using WelraTro.Reporting.Expressions;
using WelraTro.Reporting.Rql;
using WelraTro.ReportDesigner.Shared.ViewModels.Windows;
using WelraTro.Toolkit;
using WelraTro.Toolkit.Forms;
using Infragistics.Shared;
using System.ComponentModel;
using Resources = WelraTro.Framework.Resources;

namespace WelraTro.Controls.Report
{
    public partial class FiltersPanel : UserControl
    {
        [DefaultValue(LookupDialogStyles.List)]
        public LookupDialogStyles LookupStyle { get; set; }
        [DefaultValue(LookupDialogStyles.List)]
        public LookupDialogStyles DefaultStyle { get; set; }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public GetLookup LookupInvoker { get; set; }
        
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ConfigurationContext Context { get; set; }

        /// <summary>
        /// Created on first read by the FilterGroups getter, but group_FiltersChanged reads this
        /// field directly.
        /// </summary>
        private ExpressionInfoGroupCollection m_groups;
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ExpressionInfoGroupCollection FilterGroups
        {
            get
            {
                if (m_groups == null)
                {
                    m_groups = new ExpressionInfoGroupCollection();
                }
                return m_groups;
            }
            set { m_groups = value; }
        }        

        /// <summary>
        /// Passes straight through to the group box, so the designer default matches the box's
        /// style.
        /// </summary>
        [DefaultValue(GroupBoxViewStyle.Office2007RibbonBackground)]
        public GroupBoxViewStyle ViewStyle
        {
            get { return m_ultraGroup.ViewStyle; }
            set{ m_ultraGroup.ViewStyle = value;}
        }

        /// <summary>
        /// Redirected to the group box caption, so the caption shows this text and the
        /// UserControl's own Text is not used.
        /// </summary>
        [DefaultValue("Drag fields into area below to create filters")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override string Text {
            get { return m_ultraGroup.Text; }
            set { m_ultraGroup.Text = value; }
        }

        public event FiltersChangedEventHandler FiltersChanged;
        public event ParametersChangedEventHandler ParametersChanged;
        public event EventHandler ExpressionsChanged;

        public FiltersPanel()
        {
            LookupStyle = LookupDialogStyles.List;
            DefaultStyle = LookupDialogStyles.List;
            InitializeComponent();

            // Reset the content panel
            m_contentPanel.RowCount = 0;
            // Designer rows are discarded so that rows come only from controls added at run time.
            m_contentPanel.RowStyles.Clear();
            // Reserves room on the right equal to one vertical scroll bar width.
            m_contentPanel.Padding = new Padding(0, 0, SystemInformation.VerticalScrollBarWidth, 0);
        }

        /// <summary>
        /// Removes every child control and detaches its handlers without touching FilterGroups, so
        /// a later Populate can rebuild the same content.
        /// </summary>
        public void Clear()
        {
            m_contentPanel.SuspendLayout();
            RemoveControls();
            m_contentPanel.ResumeLayout();
        }

        /// <summary>
        /// Expression node controls are added before the group panels, and layout is suspended for
        /// the whole rebuild.
        /// </summary>
        public void Populate()
        {
            if (Context == null)
                throw new InvalidOperationException("Context not set.");

            m_contentPanel.SuspendLayout();
            RemoveControls();
            ((List<NodeReference>)FilterGroups.NodeReferences).ForEach(nodeReference =>
            {
                // A reference that no longer resolves in the metadata gets a node built from its
                // parsed set and expression names, so it is still shown and can be deleted.
                IExpressionContainer node = MetaInfo.GetExpressionContainer(nodeReference);
                if (node == null)
                {
                    ExpressionPath path = ExpressionPath.Parse(nodeReference.Path);
                    node = new ExpressionNode(path.ExpressionSetName, path.ExpressionName);
                }
                SetExpressionNode(node, nodeReference);

            });
            foreach (ExpressionInfoGroup group in FilterGroups)
            {
                // Groups without visible filters stay in FilterGroups but get no panel.
                if(group.HasVisibleFilters())
                    AddControl(group, m_contentPanel).Populate();
            }
            m_contentPanel.ResumeLayout();
        }

        /// <summary>
        /// Resolved again on every access from Context, so a changed DataSource takes effect
        /// without rebuilding; an unset Context fails here with a null reference.
        /// </summary>
        private MetaInfo MetaInfo
        {
            get
            {
                return Context.MetaInfoService.GetMetaInfo(Context.DataSource);
            }
        }
        
        /// <summary>
        /// Adds one expression control to the top-level panel and fills it with one read-only
        /// FiltersGroup per group of the node, or with a single read-only placeholder captioned as
        /// a deleted expression when the node has no groups.
        /// </summary>
        private void SetExpressionNode(IExpressionContainer node, NodeReference nodeReference)
        {
            if (node == null)
            {
                return;
            }
            Cursor = Cursors.WaitCursor;

            m_contentPanel.SuspendLayout();

            var expressionNodeControl = AddExpressionNodeControl(node, nodeReference);
            node.FilterGroups.ToList().ForEach(group =>
            {
                var panel = AddControl(group, expressionNodeControl.TableLayoutPanel);
                panel.ReadOnly = true;
                panel.Populate();

            });
            //if FilterGroups is empty we still need to draw something
            if (node.FilterGroups.Count == 0)
            {
                var panel = AddMissingExpressionControl(expressionNodeControl.TableLayoutPanel);
                panel.ReadOnly = true;
                panel.Populate();
            }
            m_contentPanel.ResumeLayout();

            Cursor = Cursors.Default;
        }

        /// <summary>
        /// The placeholder pairs an empty group with a ModuleInfo that carries only the
        /// deleted-expression display name.
        /// </summary>
        private FiltersGroup AddMissingExpressionControl(TableLayoutPanelEx panel)
        {
            ModuleInfo info = new ModuleInfo();
            info.DisplayName = Resources.DeletedExpression;
            
            var group = new ExpressionInfoGroup();
            
            return AddControl(group, info, panel);
        }

        private FilterExpressionNodeControl AddExpressionNodeControl(IExpressionContainer node, NodeReference nodeReference)
        {
            var control = new FilterExpressionNodeControl
            {
                Name = "expressionNodeControl",
                Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right
            };
            // Walks up from the clicked button to its FilterExpressionNodeControl, then removes
            // both that control and its reference from FilterGroups, so a later Populate does not
            // recreate it.
            control.DeleteButton.Click += (sender, e) =>
            {
                var ctl = GetExpressionNodeControl(sender as Control);
                if (ctl == null)
                    return;
                RemoveExpressionNode(ctl);
                FilterGroups.NodeReferences.Remove(ctl.NodeReference);
            };
            control.HasFilters = node.FilterGroups.Any();
            control.NodeReference = nodeReference;
            // The panel's current ExpressionsChanged subscribers are attached as they stand at
            // this moment; if none are subscribed yet, nothing is forwarded from this control.
            control.ExpressionsChanged += ExpressionsChanged;
            control.LookupInvoker = LookupInvoker;
            control.Context = Context;
            m_contentPanel.Controls.Add(control);
            return control;
        }

        /// <summary>
        /// Returns the nearest FilterExpressionNodeControl among the given control and its
        /// ancestors, or null when there is none or the control is null.
        /// </summary>
        private FilterExpressionNodeControl GetExpressionNodeControl(Control control)
        {
            for (Control ctl = control; ctl != null; ctl = ctl.Parent)
            {
                var expressionNode = ctl as FilterExpressionNodeControl;
                if (expressionNode != null)
                    return expressionNode;
            }
            return null;

        }

        private void RemoveExpressionNodes()
        {
            // ToList takes a copy first, so removing controls does not change the collection being
            // enumerated.
            m_contentPanel.Controls.OfType<FilterExpressionNodeControl>().ToList().ForEach(RemoveExpressionNode);

        }
        private void RemoveExpressionNode(FilterExpressionNodeControl ctl)
        {
            ctl.ExpressionsChanged -= ExpressionsChanged;
            m_contentPanel.Controls.Remove(ctl);
        }

        /// <summary>
        /// Appends an Equal filter with the given condition to the module's FiltersGroup; module
        /// drops pass a null condition.
        /// </summary>
        private void AddFilter(ModuleInfo info, string condition)
        {
            var fg = GetFiltersGroup(info);
            var filter = new ExpressionInfo(info)
            {
                Operator = RqlOperator.Equal,
                Condition = condition
            };
            fg.AddFilter(filter);
        }

        /// <summary>
        /// Built the same way as AddFilter, but handed to FiltersGroup.SetPeriodFunction instead.
        /// </summary>
        private void SetPeriodFunction(ModuleInfo info, string condition)
        {
            var fg = GetFiltersGroup(info);
            var filter = new ExpressionInfo(info)
            {
                Operator = RqlOperator.Equal,
                Condition = condition
            };
            fg.SetPeriodFunction(filter);
        }

        /// <summary>
        /// Finds the top-level panel whose Name equals the module's group name, or else creates a
        /// new group and panel and adds the group to FilterGroups unless an equal one is already
        /// there. The match depends on AddControl naming the panel with ModuleInfo.UniqueName.
        /// </summary>
        private FiltersGroup GetFiltersGroup(ModuleInfo info)
        {
            var metaInfo = MetaInfo;
            string groupName = metaInfo.GetGroupName(info);
            FiltersGroup ctl;
            if (m_contentPanel.Controls.ContainsKey(groupName))
            {
                ctl = (FiltersGroup)m_contentPanel.Controls[groupName];
            }
            else
            {
                var fg = new ExpressionInfoGroup(groupName);
                var mi = metaInfo.GetModuleInfo(groupName);
                ctl = AddControl(fg, mi, m_contentPanel);
                if (!FilterGroups.Contains(fg))
                {
                    FilterGroups.Add(fg);
                }
            }
            return ctl;
        }

        /// <summary>
        /// An unknown group name gets a substitute ModuleInfo whose caption is the name prefixed,
        /// for example a group "Region" is shown as "&lt;invalid&gt; : Region".
        /// </summary>
        private FiltersGroup AddControl(ExpressionInfoGroup info, TableLayoutPanelEx panel)
        {
            ModuleInfo mi = MetaInfo.GetModuleInfo(info.Name);
            if (mi == null)
            {
                mi = new ModuleInfo();
                mi.Name = info.Name;
                mi.DisplayName = "<invalid> : " + info.Name;
            }
            return AddControl(info, mi, panel);
        }

        /// <summary>
        /// Lookup settings, Context and the invoker are copied in at creation, so later changes to
        /// these properties reach only panels created afterwards.
        /// </summary>
        private FiltersGroup AddControl(ExpressionInfoGroup group, ModuleInfo info, TableLayoutPanelEx panel)
        {
            var panelCtl = new FiltersGroup()
            {
                Name = info.UniqueName,
                Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right,
                Caption = info.GetDisplayName(),
                Context = Context,
                DefaultStyle = DefaultStyle,
                LookupStyle = LookupStyle,
                LookupInvoker = LookupInvoker,
                Filters = group.Filters,
            };
            panelCtl.FiltersChanged += group_FiltersChanged;
            panelCtl.ParametersChanged += ParametersChanged;
            panel.Controls.Add(panelCtl);
            return panelCtl;
        }

        /// <summary>
        /// Expression controls go first because the loop below casts every remaining child to
        /// FiltersGroup. Passing false skips removal one by one, and Clear then drops all the
        /// children at once.
        /// </summary>
        private void RemoveControls()
        {
            RemoveExpressionNodes();
            for (int i = m_contentPanel.Controls.Count - 1; i >= 0; i--)
            {
                RemoveControl(m_contentPanel.Controls[i], false);
            }
            m_contentPanel.Controls.Clear();
        }

        /// <summary>
        /// Handlers are detached and Filters cleared before removal, so a removed panel no longer
        /// raises events into this control.
        /// </summary>
        private void RemoveControl(Control ctl, bool remove = true)
        {

            FiltersGroup panelCtl = (FiltersGroup)ctl;
            panelCtl.FiltersChanged -= group_FiltersChanged;
            panelCtl.ParametersChanged -= ParametersChanged;
            panelCtl.Filters = null;
            if (remove)
                m_contentPanel.Controls.Remove(ctl);
        }

        /// <summary>
        /// When a panel's last filter is deleted, its group is removed from the collection by the
        /// panel's Name and the panel is removed before FiltersChanged is re-raised with this
        /// control as sender.
        /// </summary>
        private void group_FiltersChanged(object sender, FiltersChangedEventArgs e)
        {
            var panelCtl = (FiltersGroup)sender;
            if (panelCtl.Filters.Count == 0)
            {
                m_groups.Remove(panelCtl.Name);    
                RemoveControl(panelCtl);
            }

            if (FiltersChanged != null)
                FiltersChanged.Invoke(this, e);
        }

        /// <summary>
        /// Allows a copy only for a non-null ModuleInfo, a tree node selection, a filter-type
        /// expression, a parameter node tied to an attribute, or a function node. The formats are
        /// checked in this order, so data carrying several formats is judged by the first one
        /// present.
        /// </summary>
        private void m_contentPanel_DragOver(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.None;
            if (e.Data.GetDataPresent("ModuleInfo"))
            {
                ModuleInfo info = (ModuleInfo)e.Data.GetData("ModuleInfo");
                if (info != null)
                {
                    e.Effect = DragDropEffects.Copy;
                }
            }
            else if (e.Data.GetDataPresent("TreeNodeSelection"))
            {
                e.Effect = DragDropEffects.Copy;
            }
            else if (e.Data.GetDataPresent(typeof(IExpressionContainer)))
            {
                IExpressionContainer expression = (IExpressionContainer)e.Data.GetData(typeof(IExpressionContainer));
                if (expression != null && expression.IsFilter)
                {
                    e.Effect = DragDropEffects.Copy;
                }
            }
            else if (e.Data.GetDataPresent("ParameterNode"))
            {
                //only parameter nodes representing parameters based on dimensions can be dragged into the 
                //filters panel
                if (((ParameterNode)e.Data.GetData("ParameterNode")).Attribute != null)
                {
                    e.Effect = DragDropEffects.Copy;
                }
            }
            else if (e.Data.GetDataPresent("FunctionNode"))
            {
                e.Effect = DragDropEffects.Copy;
            }
        }

        private void m_contentPanel_DragDrop(object sender, DragEventArgs e)
        {
            // The validation steps below only show warnings; the drop goes ahead whatever the user
            // sees.
            UIHelper.FailSafeMethod((MethodInvoker)delegate()
            {
                if (e.Data.GetDataPresent("ModuleInfo"))
                {
                    var node = (ModuleNode)e.Data.GetData("ModuleNode");
                    ValidateNode(node);
                    AddFilter(node.Info, null);
                }
                else if (e.Data.GetDataPresent(typeof(IExpressionContainer)))
                {
                    IExpressionContainer node = (IExpressionContainer)e.Data.GetData(typeof(IExpressionContainer));
                    if (node != null)
                    {
                        ValidateExpression(node);

                        // The reference keeps the node's path token and type; Populate later
                        // resolves it through MetaInfo or parses the path.
                        var nodeReference = new NodeReference
                        {
                            Path = node.NodePathToken,
                            Type = node.NodeType,
                        };
                        FilterGroups.NodeReferences.Add(nodeReference);
                        SetExpressionNode(node, nodeReference);
                    }
                }
                else if (e.Data.GetDataPresent("TreeNodeSelection"))
                {
                }
                else if (e.Data.GetDataPresent("ParameterNode"))
                {
                    ParameterNode node = (ParameterNode)e.Data.GetData("ParameterNode");
                    // The parameter's attribute selects the module, and the condition names the
                    // parameter through its token.
                    ModuleInfo info = MetaInfo.GetModuleInfo(node.Attribute);
                    string condition = ExpressionTokens.GetParameterToken(node.Name, false);
                    AddFilter(info, condition);
                }
                else if (e.Data.GetDataPresent("FunctionNode"))
                {
                    FunctionNode node = (FunctionNode)e.Data.GetData("FunctionNode");
                    // Function drops always target the period module.
                    ModuleInfo info = MetaInfo.GetPeriodInfo();
                    string condition = ExpressionTokens.GetPeriodFunctionToken(node.Name);
                    SetPeriodFunction(info, condition);
                }
            });
        }

        /// <summary>
        /// Warns in one of two cases. If the dropped expression uses a dimension that already has a
        /// filter, it lists those dimensions' captions. Otherwise it lists multi-dimension
        /// expressions that would sit beside others: dropping a two-dimension expression next to
        /// one single-dimension expression lists only the dropped one, and dropping a one-dimension
        /// expression next to a two-dimension one lists only the existing one.
        /// </summary>
        private void ValidateExpression(IExpressionContainer expression)
        {
            var dimensionNames = expression.GetDimensionNames().ToList();
            var intersectedDimensionNames = FilterGroups
                .SelectMany(fg => fg.Filters.Select(f => f.DimensionName))
                .Intersect(dimensionNames).Distinct().ToList();

            if (intersectedDimensionNames.Any())
            {
                IEnumerable<string> captions = intersectedDimensionNames
                    .Select(d => MetaInfo.GetModuleInfo(d)?.DisplayName);
                string expressionErrorDetail = string.Format(Resources.ExpressionValidationOverrideWarningDetail,
                    Environment.NewLine + string.Join(Environment.NewLine, captions));
                InfoBox.Show(this, Resources.ExpressionValidationOverrideWarningText, expressionErrorDetail,
                    Resources.ExpressionValidationOverrideWarningHeader, MessageBoxIcon.Warning);
            }
            else if ((dimensionNames.Count() > 1 && GetCurrentExpressions().Any()) || GetCurrentExpressions().Any(e => e.GetDimensionNames().Count() > 1))
            {
                var withMultipleNodes = GetCurrentExpressions()
                    .Where(e => e.GetDimensionNames().Count() > 1).Select(e => e.Caption)
                    .ToList();
                if (dimensionNames.Count() > 1)
                {
                    withMultipleNodes.Add(expression.Caption);
                }
                string message = string.Format(Resources.ExpressionValidationConflictWarningDetails,
                    Environment.NewLine + string.Join(Environment.NewLine, withMultipleNodes));
                InfoBox.Show(this, Resources.ExpressionValidationConflictWarningText, message,
                    Resources.ExpressionValidationConflictWarningHeader, MessageBoxIcon.Warning);
            }

        }

        /// <summary>
        /// Warns when the dropped module's dimension is already used by one of the current
        /// expressions.
        /// </summary>
        private void ValidateNode(ModuleNode node)
        {
            if (GetCurrentExpressions().SelectMany(e => e.GetDimensionNames()).ToList()
                .Contains(node.Info.DimensionName))
            {
                var caption = MetaInfo.GetModuleInfo(node.Info.DimensionName)?.DisplayName;
                string expressionErrorDetail = string.Format(Resources.FilterValidationOverrideWarningDetail,
                    Environment.NewLine + caption);
                InfoBox.Show(this, Resources.FilterValidationOverrideWarningText, expressionErrorDetail,
                    Resources.FilterValidationOverrideWarningHeader, MessageBoxIcon.Warning);
            }
        }

        private IEnumerable<IExpressionContainer> GetCurrentExpressions()
        {
            // References that no longer resolve are skipped; the query is lazy, so each
            // enumeration resolves the references again.
            return FilterGroups.NodeReferences.Select(MetaInfo.GetExpressionContainer).Where(e => e != null);
        }
    }

}
