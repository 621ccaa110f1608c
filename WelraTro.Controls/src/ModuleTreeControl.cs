/*
 * Hosts a navigation pane of groups, each holding a tree of report metadata: one group per module,
 * plus fixed groups whose keys start with an underscore (functions, expressions, KPIs, drill-to
 * definitions, parameters, dimensions, RC views). SetMeta or the individual Set methods create the
 * groups. A module group starts with a loading picture, and BuildGroup swaps in a real tree when
 * the group is selected or the search text changes. The static search text drives
 * ModuleSearchFilter, the default ModuleTreeFilter, which is handed to the shared
 * SimpleModuleTreeUIHelper to decide which module nodes appear. Tree events are re-raised as this
 * control's own selection, double-click and Manage events, and drags carry data objects.
 * Collapsing or expanding the pane moves the bar and hides or shows the search panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using WelraTro.Reporting;
using WelraTro.Reporting.Rql;
using WelraTro.Toolkit;
using Infragistics.Win.UltraWinExplorerBar;
using WelraTro.ReportDesigner.Shared.ViewModels.Windows;
using Res = WelraTro.Framework.Resources;


namespace WelraTro.Controls
{
	public delegate void ModuleTreeSelectedNodeChangedEventHandler(object sender, ModuleTreeSelectedNodeChangedEventArgs e);
	public delegate void ModuleTreeNodeDoubleClickedEventHandler(object sender, ModuleTreeNodeDoubleClickedEventArgs e);
	public delegate void ManageDrillTosClickedEventHandler(object sender, ManageDrillTosClickedEventArgs e);

    public partial class ModuleTreeControl : UserControl
    {
        /// <summary>
        /// Pairs a group key with its visibility; GroupsVisibility reads and writes arrays of
        /// these.
        /// </summary>
        public struct GroupVisibility
        {
            public string Key;
            public bool Visible;
        }
        public enum TreeIconMode
        {
            Simple,
            Full
        }

		#region Events

		/// <summary>
		/// Raised after any built tree's selection changes, once VisibleNodePath has been updated
		/// for the new node.
		/// </summary>
		public event ModuleTreeSelectedNodeChangedEventHandler SelectedNodeChanged;
		public event NavigationPaneCollapsingEventHandler NavigationPaneCollapsing;
		public event NavigationPaneExpandingEventHandler NavigationPaneExpanding;
		public event ModuleTreeNodeDoubleClickedEventHandler NodeDoubleClicked;
		public event EventHandler ManageTreesClicked;
		public event EventHandler ManageParametersClicked;
		public event EventHandler ManageKPIsClicked;
		public event EventHandler ManageExpressionsClicked;
		public event ManageDrillTosClickedEventHandler ManageDrillTosClicked;

		#endregion



		/// <summary>
		/// Node under the mouse when the tooltip was last set; tree_MouseMove resets the tooltip
		/// only when the hovered node differs from this one.
		/// </summary>
		TreeNode m_prevNode;
		/// <summary>
		/// Module collection from the last SetModules call; BuildGroup looks up a group's items
		/// here by the group key, and ClearSearch passes it back to SetModules.
		/// </summary>
		ModuleNodeCollection m_moduleNodes;
		IItemNodeDataObjectResolver m_itemNodeDataObjectResolver;

		ImageList _expressionImageList;
		ImageList _kpiImageList;

		/// <summary>
		/// When false, tree_MouseMove treats every hover as empty and clears the tooltip.
		/// </summary>
		bool m_showToolTips = true;

        #region Properties

        [DefaultValue("Search")]
        [Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override string Text
        {
            get
            {
                // The text is stored on the search panel rather than on the control itself.
                return this.searchGroup.Text;
            }
            set
            {
                this.searchGroup.Text = value;
            }
        }

		[DefaultValue(null)]
		public string VisibleNodePath { get; set; }

		[DefaultValue(TreeIconMode.Simple)]
		public TreeIconMode IconMode { get; set; }

		[DefaultValue(true)]
		public bool ShowTooltips
		{
			get { return m_showToolTips; }
			set { m_showToolTips = value; }
		}

	    [DefaultValue(true)]
        public bool Collapsible
        {
            get
            {
                // True only for the OnButtonClickOrSizing mode, which the designer sets, so the
                // pane starts collapsible; any other mode reads as false.
                return this.ultraExplorerBar.NavigationPaneExpansionMode
                                             == NavigationPaneExpansionMode.OnButtonClickOrSizing;
            }
            set
            {
                // Turning this off sets the mode to None, so the pane can no longer be collapsed
                // by button or sizing.
                this.ultraExplorerBar.NavigationPaneExpansionMode =
                    value
                        ? NavigationPaneExpansionMode.OnButtonClickOrSizing
                        : NavigationPaneExpansionMode.None;
            }
        }

        [DefaultValue(-1)]
        public int MaxGroupHeaders
        {
            get
            {
                return this.ultraExplorerBar.NavigationMaxGroupHeaders;
            }
            set
            {
                this.ultraExplorerBar.NavigationMaxGroupHeaders = value;
            }
        }

        /// <summary>
        /// Reflects the bar's current state, which changes between the NavigationPaneCollapsing and
        /// NavigationPaneExpanding handlers below.
        /// </summary>
        public bool NavigationPaneCollapsed { get { return ultraExplorerBar.NavigationPaneExpandedState == NavigationPaneExpandedState.Collapsed; } }

        public int NavigationPaneCollapsedWidth { get { return ultraExplorerBar.NavigationPaneCollapsedWidth; } }

        [DefaultValue(false)]
        public bool UseLargeGroupHeaderImages
        {
            get
            {
                return
                    Infragistics.Win.DefaultableBoolean.True
                    == this.ultraExplorerBar.UseLargeGroupHeaderImages;
            }
            set
            {
                this.ultraExplorerBar.UseLargeGroupHeaderImages =
                    value
                    ? Infragistics.Win.DefaultableBoolean.True
                    : Infragistics.Win.DefaultableBoolean.False;
            }
        }

		[Browsable(false), DefaultValue(null)]
		public Predicate<ModuleNode> ModuleTreeFilter { get; set; }

		[Browsable(false), DefaultValue(null)]
		public IItemNodeDataObjectResolver ItemNodeDataObjectResolver
		{
			// Created lazily: the first read with nothing assigned stores a default
			// ItemNodeDataObjectResolver and keeps it for later drags.
			get { return m_itemNodeDataObjectResolver ?? (m_itemNodeDataObjectResolver = new ItemNodeDataObjectResolver()); }
			set { m_itemNodeDataObjectResolver = value; }
		}

		[Browsable(false), DefaultValue(null)]
		public GroupVisibility[] GroupsVisibility
		{
			// Returns a fresh snapshot of every group's key and visibility, so changing the array
			// does not affect the bar until it is assigned back.
			get { return ultraExplorerBar.Groups.Cast<UltraExplorerBarGroup>().Select(i => new GroupVisibility() { Key = i.Key, Visible = i.Visible }).ToArray(); }
			set
			{
				// A null array is ignored, and entries whose key has no matching group are
				// skipped, so visibility can be restored before all groups exist.
				if (value != null)
				{
					foreach (var gv in value)
					{
						if (ultraExplorerBar.Groups.Exists(gv.Key))
							ultraExplorerBar.Groups[gv.Key].Visible = gv.Visible;
					}
				}
			}
		}

		/// <summary>
		/// Set on every drag start to whatever the resolver returned, including null when the node
		/// yields no data object.
		/// </summary>
		public IDataObject CurrentDataObject { get; private set; }

		#endregion


        public ModuleTreeControl()
        {
            this.InitializeComponent();
            // Image order below fixes the indices the tree helpers use: 0 open folder, 1 closed
            // folder, 8 gear view, 9 clock, 10 power drill, 11 the RC views icon.
            this.ultraExplorerBar.NavigationPaneExpansionThreshold = 32;
			this.itemImages.Images.AddRange(
                new Image[]
                {
                    Res.Img_folder_16,
                    Res.Img_folder_closed_16,
                    Res.Img_column_16,
                    Res.Img_column_add_before,
                    Res.currency_dollar,
                    Res.Img_gauge_16,
                    Res.Img_branch_16,
                    Res.element,
                    Res.gear_view,
                    Res.clock_16,
					Res.Img_power_drill_16,
					Res.Img_solrodor_16,
					Res.Img_environment_16,
                });

            // Resets the shared static search text, so creating a new instance also clears the
            // filter for every existing instance.
            _searchText = "";
			// The default filter is the search filter; PopulateFirstGroup copies it to the shared
			// helper only while that helper has no filter yet.
			ModuleTreeFilter = ModuleSearchFilter;
			btnClear.Image = Res.Img_cross_16;
        }

        /// <summary>
        /// Case-insensitive substring match on either the name or the display name. Nodes with a
        /// null name, or a name ending in ".hidden", never match. For example, with search text
        /// "rev", "Revenue" matches but "Rev.hidden" does not.
        /// </summary>
        private static bool IsMatching(ItemNode node)
        {
            var name = node.Name?.ToLower();
            var displayName = node.GetDisplayName()?.ToLower();
            var searchText = _searchText.ToLower();

            return name != null && !name.EndsWith(".hidden") && (name.Contains(searchText) || (displayName != null && displayName.Contains(searchText)));
        }

        /// <summary>
        /// Same as the search filter, but it also drops leaf nodes that are measures; nodes with
        /// children stay even when they are measures.
        /// </summary>
        public static bool NoMeasuresFilter(ModuleNode node)
        {
            return ModuleSearchFilter(node) && (node.HasChildren || !node.Info.IsMeasure);
        }

        /// <summary>
        /// Depth-first search through all descendants; it stops at the first match, so a parent is
        /// kept when any nested node matches.
        /// </summary>
        private static bool HasSearchChildren(ItemNodeCollection nodes)
        {
            return nodes.Any(node => IsMatching(node) || HasSearchChildren(node.Nodes));
        }

        private static bool ModuleSearchFilter(ModuleNode node)
        {
            // An empty search keeps every node; this is also the state after ClearSearch or a
            // whitespace-only entry, since the text is trimmed.
            if (string.IsNullOrEmpty(_searchText))
                return true;

            return IsMatching(node) || HasSearchChildren(node.Nodes);
        }

		#region Public Methods

	    /// <summary>
	    /// Feeds each non-null part of the metadata to its Set method, then builds the selected
	    /// group once modules exist.
	    /// </summary>
	    public void SetMeta(MetaInfo info)
	    {
	        var perfMon = PerfMon.StartNew();
	        // Modules take precedence; AccessModules are used only when Modules is null, never
	        // both.
	        if (info.Modules != null)
	        {
	            this.SetModules(info.Modules);
	        }
	        else if (info.AccessModules != null)
	        {
	            this.SetModules(info.AccessModules);
	        }
	        if (info.Functions != null)
	        {
	            this.SetFunctions(info.Functions);
	        }
	        if (info.Expressions != null)
	        {
	            this.SetExpressions(info.Expressions);
	        }
	        if (info.Kpis != null)
	        {
	            this.SetKpis(info.Kpis);
	        }
	        if (info.DrillToDefinitions != null)
	        {
	            this.SetDrillTos(info.DrillToDefinitions);
	        }
	        if (info.Parameters != null)
	        {
	            this.SetParameters(info.Parameters);
	        }

	        // Building is skipped when no module list was supplied, because BuildGroup only fills
	        // groups from m_moduleNodes.
	        if (info.Modules != null || info.AccessModules != null)
	        {
	            this.PopulateFirstGroup();
	        }
	        perfMon.LogInfo();
	    }

	    /// <summary>
	    /// Builds the currently selected group, whichever it is. With rebuild true, an existing
	    /// tree is replaced; otherwise only a placeholder or empty group is filled.
	    /// </summary>
	    public void PopulateFirstGroup(bool expand = false, bool rebuild = false)
	    {
	        // The helper is a shared instance, so the first control to populate sets its filter
	        // and later calls leave it unchanged.
	        if (SimpleModuleTreeUIHelper.Instance.Filter == null)
	        {
	            SimpleModuleTreeUIHelper.Instance.Filter = ModuleTreeFilter;
	        }

	        if (ultraExplorerBar.SelectedGroup != null)
	        {
	            this.BuildGroup(ultraExplorerBar.SelectedGroup, expand, rebuild);
	        }
	    }

	    #region Addition 

        public void SetRCViews(ItemNodeCollection nodes)
        {
            // An empty collection removes an existing RC views group instead of leaving an empty
            // tree behind.
            if (nodes.Count > 0)
            {
                ultraExplorerBar.BeginUpdate();
                // CreateGroup reuses the group if the key already exists and clears its contents,
                // so calling this again replaces the tree.
                UltraExplorerBarGroup group = this.CreateGroup("_RCVIEWS_", Res.Reports);
                group.Settings.AppearancesSmall.HeaderAppearance.Image = Res.Img_solrodor_16;
                // Every item gets index 11 in itemImages, the same icon used for the group header.
                ITreeControlUIHelper helper = new GenericTreeUIHelper
                {
                    ExpandedIndex = (item, node) => 11
                };
                // This and the drill-to tree are the only fixed groups whose double-clicks raise
                // NodeDoubleClicked.
                TreeControl tree = this.BuildTree(nodes, helper, this.itemImages);
                tree.NodeMouseDoubleClick += this.node_NodeMouseDoubleClick;
                group.Container.Controls.Add(tree);
				tree.SetVistaTheme();
                this.ultraExplorerBar.EndUpdate();
            }
            else
            {
                ultraExplorerBar.BeginUpdate();
                if (ultraExplorerBar.Groups.Exists("_RCVIEWS_"))
                {
                    UltraExplorerBarGroup group = ultraExplorerBar.Groups["_RCVIEWS_"];
                    ultraExplorerBar.Groups.Remove(group);
                }
                this.ultraExplorerBar.EndUpdate();
            }
        }

        #endregion

        public void SetDimensions(ItemNodeCollection nodes, string title)
        {
            // An empty collection leaves any existing dimensions group untouched. This group gets
            // no header image and no double-click handler.
            if (nodes.Count > 0)
            {
                ultraExplorerBar.BeginUpdate();
                UltraExplorerBarGroup group = CreateGroup("_DIMENSIONS_", title);
                TreeControl tree = this.BuildTree(nodes, new SimpleModuleTreeUIHelper(), this.itemImages);
                group.Container.Controls.Add(tree);
				tree.SetVistaTheme();
                this.ultraExplorerBar.EndUpdate();
            }
        }

        public void SetFunctions(ItemNodeCollection nodes)
        {
            // Nothing is created for an empty collection, and an existing functions group is left
            // as it was.
            if (nodes.Count > 0)
            {
                ultraExplorerBar.BeginUpdate();
                UltraExplorerBarGroup group = this.CreateGroup("_FUNCTIONS_", Res.Functions);
                group.Settings.AppearancesSmall.HeaderAppearance.Image = Res.clock_16;
                // Index 9 is the clock image, matching the header image set above.
                ITreeControlUIHelper helper = new GenericTreeUIHelper
                {
                    ExpandedIndex = (item, node) => 9
                };
                TreeControl tree = this.BuildTree(nodes, helper, this.itemImages);
                group.Container.Controls.Add(tree);
				tree.SetVistaTheme();
                this.ultraExplorerBar.EndUpdate();
            }
        }

        /// <summary>
        /// Unlike the functions and dimensions methods, this builds the group even when the
        /// collection is empty, so the Manage command is always available.
        /// </summary>
        public void SetParameters(ItemNodeCollection nodes)
        {
            ultraExplorerBar.BeginUpdate();
            UltraExplorerBarGroup group = CreateGroup("_PARAMETERS_", Res.ReportParameters);
            group.Settings.AppearancesSmall.HeaderAppearance.Image = Res.Img_gears_view_16;
            // Index 8 is the gear view image in itemImages.
            ITreeControlUIHelper helper = new GenericTreeUIHelper
            {
                ExpandedIndex = (item, node) => 8
            };
            TreeControl tree = this.BuildTree(nodes, helper, this.itemImages);
            group.Container.Controls.Add(tree);
			tree.SetVistaTheme();
            // The command panel docks to the bottom of the container below the tree and raises
            // ManageParametersClicked when clicked.
            Panel panel = this.CreateCommandPanel();
            Control command = this.CreateCommand(Res.ManageParameters, this.OnManageParametersClicked);
            panel.Controls.Add(command);
            group.Container.Controls.Add(panel);
            this.ultraExplorerBar.EndUpdate();
        }

        /// <summary>
        /// Reports the tree's selected node rather than the node under the cursor; the tree is
        /// expected to have selected the clicked node by this point.
        /// </summary>
        private void node_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            TreeControl tree = (TreeControl)sender;
            this.OnNodeDoubleClicked(tree.GetItem(tree.SelectedNode));
        }

        /// <summary>
        /// Each module gets a group keyed by its name. That key later finds the module again in
        /// BuildGroup, so module names must be unique and must not start with an underscore.
        /// </summary>
        public void SetModules(ModuleNodeCollection nodes)
        {
            this.m_moduleNodes = nodes;
            ultraExplorerBar.BeginUpdate();
            foreach (ModuleNode node in nodes)
            {
                UltraExplorerBarGroup group = this.CreateGroup(node.Name, node.GetDisplayName());
                group.Settings.AppearancesSmall.HeaderAppearance.Image = Res.Img_cube_blue_16;
                // Placeholder loading image. BuildGroup and SelectedGroupChanged treat a
                // PictureBox as the first control to mean the group is not yet built.
                group.Container.Controls.Add(
                    new PictureBox
                    {
                        BackColor = SystemColors.Window,
                        Image = Res.loader,
                        SizeMode = PictureBoxSizeMode.CenterImage,
                        Dock = DockStyle.Fill
                    });
            }
            ultraExplorerBar.EndUpdate();
        }

        /// <summary>
        /// Static, so every ModuleTreeControl instance shares one search text and one filter state.
        /// </summary>
        static string _searchText = "";

        /// <summary>
        /// Separate list for expression trees, created on first use: 0 open folder, 1 closed
        /// folder, 2 funnel.
        /// </summary>
        private ImageList ExpressionImageList
        {
            get
            {
                if (_expressionImageList == null)
                {
                    _expressionImageList = new ImageList();
                    _expressionImageList.Images.AddRange(new Image[] {
                        Res.Img_folder_16,
                        Res.Img_folder_closed_16,
                        Res.funnel_16});
                }
                return _expressionImageList;
            }
        }

        public void SetExpressions(ItemNodeCollection nodes)
        {
            ultraExplorerBar.BeginUpdate();
            UltraExplorerBarGroup group = CreateGroup("_EXPRESSIONS_", Res.Expressions);
            group.Settings.AppearancesSmall.HeaderAppearance.Image = Res.funnel_16;
            // Expression sets show an open folder (0) or closed folder (1) depending on state; all
            // other items always show the funnel (2).
            ITreeControlUIHelper helper = new GenericTreeUIHelper
            {
                ExpandedIndex = (item, node) => (item as ExpressionSetNode) != null ? 0 : 2,
                CollapsedIndex = (item, node) => (item as ExpressionSetNode) != null ? 1 : 2
            };
            TreeControl tree = this.BuildTree(nodes, helper, this.ExpressionImageList);
            group.Container.Controls.Add(tree);
			tree.SetVistaTheme();
            Panel panel = this.CreateCommandPanel();
            // The anonymous handler raises ManageExpressionsClicked directly; no virtual On method
            // exists for this event.
            Control command =
                this.CreateCommand(
                    Res.ManageExpressions,
                    delegate
                    {
                        if (this.ManageExpressionsClicked != null)
                            this.ManageExpressionsClicked(this, EventArgs.Empty);
                    });
            panel.Controls.Add(command);
            group.Container.Controls.Add(panel);
            ultraExplorerBar.EndUpdate();
        }

        /// <summary>
        /// Separate list for KPI trees, created on first use; KpiTreeUIHelper chooses the indices
        /// into it.
        /// </summary>
        private ImageList KpiImageList
        {
            get
            {
                if (_kpiImageList == null)
                {
                    _kpiImageList = new ImageList();
                    _kpiImageList.Images.AddRange(new Image[] {
                        Res.Img_folder_16,
                        Res.Img_folder_closed_16,
                        Res.Img_gauge_16,
                        Res.Img_warning_16});
                }
                return _kpiImageList;
            }
        }

        public void SetKpis(KpiSetNodeCollection nodes)
        {
            // A null collection leaves any existing KPI group as it was; an empty one still builds
            // the group and its command.
            if (nodes == null)
                return;
            ultraExplorerBar.BeginUpdate();
            UltraExplorerBarGroup group = CreateGroup("_KPI_", Res.KPIs);
            group.Settings.NavigationPaneCollapsedGroupAreaText = Res.KPIs;
            group.Settings.AppearancesSmall.HeaderAppearance.Image = Res.Img_gauge_16;
            TreeControl tree = this.BuildTree(nodes, KpiTreeUIHelper.Instance, this.KpiImageList);
            group.Container.Controls.Add(tree);
			tree.SetVistaTheme();
            Panel panel = this.CreateCommandPanel();
            Control command = this.CreateCommand(Res.ManageKPIs, this.OnManageKPIsClicked);
            panel.Controls.Add(command);
            group.Container.Controls.Add(panel);
            ultraExplorerBar.EndUpdate();
        }

        public void SetDrillTos(ItemNodeCollection nodes)
        {
            ultraExplorerBar.BeginUpdate();
            UltraExplorerBarGroup group = CreateGroup("_DRILLTO_", Res.DrillToDefinitions);
            group.Settings.AppearancesSmall.HeaderAppearance.Image = Res.Img_power_drill_16;
            ITreeControlUIHelper helper = new GenericTreeUIHelper
            {
                ExpandedIndex = (item, node) => 10
            };
            TreeControl tree = this.BuildTree(nodes, helper, this.itemImages);
            tree.NodeMouseDoubleClick += this.node_NodeMouseDoubleClick;
            group.Container.Controls.Add(tree);
			tree.SetVistaTheme();
            Panel panel = this.CreateCommandPanel();
            // Add is always raised with a null node, while Edit and Delete read tree.SelectedItem
            // at click time rather than at build time.
            Control command = this.CreateCommand(Res.Add, () => this.OnManageDrillTosClicked(null, EditType.Add));
            panel.Controls.Add(command);
            command = this.CreateCommand(Res.Edit, () => this.OnManageDrillTosClicked(tree.SelectedItem, EditType.Edit));
            panel.Controls.Add(command);
            command = this.CreateCommand(Res.Delete, () => this.OnManageDrillTosClicked(tree.SelectedItem, EditType.Delete));
            panel.Controls.Add(command);
            group.Container.Controls.Add(panel);
            ultraExplorerBar.EndUpdate();
        }

        /// <summary>
        /// Strips the theme from any tree and empties each container before removing all groups, so
        /// no group keeps its controls after this call.
        /// </summary>
        public void ClearGroups()
        {
            this.ultraExplorerBar.SuspendLayout();
            foreach (UltraExplorerBarGroup group in ultraExplorerBar.Groups)
            {
                if (group.Container.Controls.Count > 0)
                {
                    // Only the first control is checked because trees are added before command
                    // panels, so a tree is always at index 0 when present.
                    TreeControl tree = group.Container.Controls[0] as TreeControl;
                    if (tree != null)
                    {
                        tree.ClearVistaTheme();
                    }
                    group.Container.Controls.Clear();
                }
            }
            ultraExplorerBar.Groups.Clear();
            this.ultraExplorerBar.ResumeLayout();
        }

        /// <summary>
        /// Walks backwards so RemoveAt does not shift unvisited groups. Every key other than _KPI_
        /// and _TS_ counts as a module here, fixed groups such as _FUNCTIONS_ included. For
        /// example, with keys A, _FUNCTIONS_, _KPI_ and only clearModules true, A and _FUNCTIONS_
        /// are removed and _KPI_ stays.
        /// </summary>
        public void ClearGroups(bool clearModules, bool clearKPIs, bool clearTableSources)
        {
            for (int i = ultraExplorerBar.Groups.Count - 1; i >= 0; i--)
            {
                string key = ultraExplorerBar.Groups[i].Key;
                if ((!(key == "_KPI_" || key == "_TS_") && clearModules) ||
                    (key == "_KPI_" && clearKPIs) ||
                    (key == "_TS_" && clearTableSources))
                {
                    ultraExplorerBar.Groups.RemoveAt(i);
                }
            }
        }

        private Panel CreateCommandPanel()
        {
            return new FlowLayoutPanel { BackColor = Styles.OfficeBlue, AutoSize = true, Dock = DockStyle.Bottom, Margin = new Padding(10) };
        }

        /// <summary>
        /// Wraps a parameterless delegate as the link's Click handler, so callers can pass an On
        /// method or a lambda.
        /// </summary>
        private LinkControl CreateCommand(string text, MethodInvoker handler)
        {
            LinkControl command = new LinkControl { AutoSize = true, Text = text, HoverColor = Styles.WelraTroColor, LinkColor = Styles.ButtonTextColor };

            command.Click += (sender, e) => handler();

            return command;
        }

        private UltraExplorerBarGroup CreateGroup(string key, string text)
        {
            UltraExplorerBarGroup group = null;
            // Reusing the group keeps its position and settings; only its text and contents are
            // reset. Without this, a second Set call would try to add a duplicate key.
            if (ultraExplorerBar.Groups.Exists(key))
            {
                group = ultraExplorerBar.Groups[key];
                group.Text = text;
                group.Container.Controls.Clear();
            }
            else
            {
                group = ultraExplorerBar.Groups.Add(key, text);
            }
            group.Settings.NavigationPaneCollapsedGroupAreaText = text;
            return group;
        }

        private void BuildGroup(UltraExplorerBarGroup group)
        {
            // Builds only an empty group or one still showing the loading placeholder, so an
            // existing tree is never rebuilt here.
            if (group.Container.Controls.Count == 0 || group.Container.Controls[0] is PictureBox)
            {
                this.Cursor = Cursors.WaitCursor;
                this.BuildGroup(group, SimpleModuleTreeUIHelper.Instance);
                this.Cursor = Cursors.Default;
            }
        }

        private void BuildGroup(UltraExplorerBarGroup group, bool expand, bool rebuild)
        {
            // The rebuild flag forces a new tree even when one is already present, which is how
            // search changes refresh the view.
            if ((group.Container.Controls.Count == 0 || group.Container.Controls[0] is PictureBox) || rebuild)
            {
                this.Cursor = Cursors.WaitCursor;
                this.BuildGroup(group, SimpleModuleTreeUIHelper.Instance, expand);
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Only module groups are built here; underscore-keyed groups get their trees from the Set
        /// methods. The container must already hold one control (the placeholder or an earlier
        /// tree), which is disposed and replaced.
        /// </summary>
        private void BuildGroup(UltraExplorerBarGroup group, ITreeControlUIHelper helper, bool expand = false)
        {
            if (!group.Key.StartsWith("_"))
            {
                // Items come from the stored module collection, not from the group, so SetModules
                // must have been called before any group is built.
                ItemNodeCollection items = m_moduleNodes.Find(group.Key).Nodes;
				bool allowDragDrop = true;
				// Filtering happens in Populate through the helper's Filter, which
				// PopulateFirstGroup has set to ModuleTreeFilter.
				TreeControl tree = this.BuildTree(items, helper, this.itemImages, allowDragDrop, expand);
                tree.NodeMouseDoubleClick += this.node_NodeMouseDoubleClick;
                group.Container.Controls[0].Dispose();
                group.Container.Controls.Add(tree);
                Application.DoEvents();
				tree.SetVistaTheme();
            }
        }

        /// <summary>
        /// Each tree is filled through the given helper, which supplies icons and filtering.
        /// Selection and mouse-move handlers are always attached; the drag handlers only when drag
        /// and drop is allowed.
        /// </summary>
        private TreeControl BuildTree(ItemNodeCollection nodes, ITreeControlUIHelper uiHelper, ImageList imageList, bool allowDragDrop = true, bool expand = false)
        {
            TreeControl tree = 
                new TreeControl(false)
                {
                    AllowDrop = true,
                    HotTracking = true,
                    ShowLines = false,
                    BorderStyle = BorderStyle.None,
                    Dock = DockStyle.Fill,
                    ImageList = imageList
                };

            tree.Populate(nodes, uiHelper, expand);
            if (allowDragDrop)
            {
                tree.ItemDrag += this.tree_ItemDrag;
                tree.DragOver += this.tree_DragOver;
            }
            tree.SelectedNodeChanged += this.tree_SelectedNodeChanged;
            tree.MouseMove += this.tree_MouseMove;
            return tree;
        }

        private void tree_SelectedNodeChanged(object sender, SelectedNodeChangedEventArgs e)
        {
            if (e.Node == null)
            {
                this.VisibleNodePath = null;
            }
            else
            {
                // Prefixes the root's name to the display path with the same separator. For
                // example, root "Sales" and path "Region|North" give "Sales|Region|North".
                this.VisibleNodePath = e.Node.Root.Name + "|" + e.Node.GetDisplayPath('|', true);
            }
            this.OnSelectedNodeChanged(e);
        }

        private void tree_MouseMove(object sender, MouseEventArgs e)
        {
            TreeControl tree = (TreeControl)sender;
            TreeNode node = tree.GetNodeAt(e.X, e.Y);
            ItemNode item = tree.GetItemAt(e.X, e.Y);

            // Disabling tooltips just clears the item, so the code below falls through to clearing
            // the tooltip text.
            if (!this.m_showToolTips)
                item = null;
            if (null != item)
            {
                string toolTipText = null;
                // KPIs show their formula, expressions show their filters, and modules show their
                // display formula or else their unique name. Other item types get no tooltip.
                if (item is KpiNode)
                    toolTipText = ((KpiNode)item).Formula;
                else if (item is ExpressionNode)
                {
                    // Each filter is rendered with optional NOT and brackets. A filter with Not,
                    // both brackets, name [Region], an operator named Equals and condition North
                    // gives "NOT ([Region] EQUALS North)". Without Not, the text starts with a
                    // space. Filters are joined with " / ".
                    IEnumerable<string> expressions =
                        ((item as ExpressionNode).FilterGroups.AllFilters)
                            .Select(
                                f =>
                                    string.Format(
                                        "{0} {1}{2} {3} {4}{5}",
                                        f.LogicalOperator.HasFlag(RqlLogicalOperator.Not)
                                            ? "NOT"
                                            : "",
                                        f.Parenthesis.HasFlag(RqlParenthesis.Left)
                                            ? "("
                                            : "",
                                        f.UniqueName,
                                        f.Operator
                                            .ToString()
                                            .ToUpper(),
                                        f.Condition,
                                        f.Parenthesis.HasFlag(RqlParenthesis.Right)
                                            ? ")"
                                            : ""));
                    toolTipText =
                        string.Join(" / ", expressions);
                }
                else if (item is ModuleNode)
                {
                    ModuleNode mn = (ModuleNode)item;
                    if (!string.IsNullOrEmpty(mn.Info.DisplayFormula))
                        toolTipText = mn.Info.DisplayFormula;
                    else
                        toolTipText = mn.UniqueName;
                }
                if (!string.IsNullOrEmpty(toolTipText))
                {
                    // The tooltip is reset only when the mouse enters a different node, so moving
                    // within one node does not keep hiding and reshowing it.
                    if (node != this.m_prevNode)
                    {
                        try
                        {
                            toolTip.Hide(tree);
                            toolTip.SetToolTip(tree, toolTipText);
                        }
                        catch (Exception)
                        {
                        }
                        this.m_prevNode = node;
                    }
                }
                else
                    toolTip.SetToolTip(tree, string.Empty);
            }
            else
                toolTip.SetToolTip(tree, string.Empty);
        }

        private void tree_ItemDrag(object sender, ItemDragEventArgs e)
        {
            TreeControl tree = (TreeControl)sender;
            // The item's Tag holds the ItemNode; the resolver turns it into the data object that a
            // drop target receives.
            ItemNode currentNode = (ItemNode)((TreeNode)e.Item).Tag;
            var dataObject = this.ItemNodeDataObjectResolver.GetDataObject(currentNode);
            // Selecting the dragged node first means SelectedNodeChanged and VisibleNodePath
            // reflect the item being dragged.
            tree.SelectedNode = (TreeNode)e.Item;
            this.CurrentDataObject = dataObject;
            if (dataObject != null)
            {
                tree.DoDragDrop(dataObject, DragDropEffects.Copy);
            }
        }


        private void tree_DragOver(object sender, DragEventArgs e)
        {
            // Accepts a copy over any tree, so items can be dragged within or between the pane's
            // trees without a no-drop cursor.
            e.Effect = DragDropEffects.Copy;
        }

        private void ultraExplorerBar_NavigationPaneCollapsing(object sender, NavigationPaneCollapsingEventArgs e)
        {
            this.OnNavigationPaneCollapsing(e);
            // The search panel takes the top 50 pixels while the pane is expanded. Collapsing
            // moves the bar up and grows it by that amount, and expanding reverses it, so these
            // two handlers must stay paired.
            this.ultraExplorerBar.Top = 0;
            this.ultraExplorerBar.Height += 50;
            searchGroup.Visible = false;
        }

        private void ultraExplorerBar_NavigationPaneExpanding(object sender, NavigationPaneExpandingEventArgs e)
        {
            this.OnNavigationPaneExpanding(e);
            this.ultraExplorerBar.Top = 50;
            this.ultraExplorerBar.Height -= 50;
            searchGroup.Visible = true;
        }

        private void ultraExplorerBar_SelectedGroupChanged(object sender, GroupEventArgs e)
        {
            UltraExplorerBarGroup group = e.Group;
            // The search box is enabled only for module groups, because the filter applies only to
            // trees that BuildGroup builds.
            bool visible = !group.Key.StartsWith("_");
            searchGroup.Enabled = visible;
            // A group is rebuilt on selection when it is unbuilt or a search is active, so
            // switching groups applies the current search text. Nodes are expanded only while
            // searching.
            if (group.Container.Controls.Count == 0 || group.Container.Controls[0] is PictureBox || !String.IsNullOrEmpty(_searchText))
            {
                this.Cursor = Cursors.WaitCursor;
                this.BuildGroup(group, _searchText.Length > 0, true);
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Wraps the tree's node in this control's own event args, so subscribers never see the
        /// inner tree's event type.
        /// </summary>
        protected virtual void OnSelectedNodeChanged(SelectedNodeChangedEventArgs e)
        {
            if (this.SelectedNodeChanged != null)
                this.SelectedNodeChanged(this, new ModuleTreeSelectedNodeChangedEventArgs(e.Node));
        }

        protected virtual void OnNavigationPaneCollapsing(NavigationPaneCollapsingEventArgs e)
        {
            if (NavigationPaneCollapsing != null)
                NavigationPaneCollapsing(this, e);
        }

        protected virtual void OnNavigationPaneExpanding(NavigationPaneExpandingEventArgs e)
        {
            if (NavigationPaneExpanding != null)
                NavigationPaneExpanding(this, e);
        }

        protected virtual void OnManageTreesClicked()
        {
            if (this.ManageTreesClicked != null)
                this.ManageTreesClicked(this, EventArgs.Empty);
        }

        protected virtual void OnManageDrillTosClicked(ItemNode node, EditType editType)
        {
            // Edit and Delete are raised only with a selected node, so clicking them with nothing
            // selected does nothing; Add needs no node.
            if (node != null || editType == EditType.Add)
            {
                if (this.ManageDrillTosClicked != null)
                    this.ManageDrillTosClicked(this, new ManageDrillTosClickedEventArgs(node, editType));
            }
        }

        protected virtual void OnNodeDoubleClicked(ItemNode node)
        {
            if (this.NodeDoubleClicked != null)
                this.NodeDoubleClicked(this, new ModuleTreeNodeDoubleClickedEventArgs(node));
        }

        protected virtual void OnManageParametersClicked()
        {
            if (this.ManageParametersClicked != null)
                this.ManageParametersClicked(this, EventArgs.Empty);
        }

        protected virtual void OnManageKPIsClicked()
        {
            if (this.ManageKPIsClicked != null)
                this.ManageKPIsClicked(this, EventArgs.Empty);
        }

        private void searchText_TextChanged(object sender, EventArgs e)
        {
            // Trimmed text drives the filter, and every change rebuilds the selected group,
            // expanded when the text is non-empty.
            _searchText = searchText.Text.Trim();
            this.PopulateFirstGroup(_searchText.Length > 0, true);
            // Uses the untrimmed text, so typing only spaces enables the clear button while the
            // filter stays empty.
            btnClear.Enabled = !string.IsNullOrEmpty(searchText.Text);
        }

        private void searchText_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Enter (13) is marked handled so the text box does nothing with it; Escape (27)
            // clears the search.
            if (e.KeyChar == 13)
                e.Handled = true;
            else if (e.KeyChar == 27)
            {
                this.ClearSearch();
                e.Handled = true;
            }
        }

        #endregion

        private void btnClear_Click(object sender, EventArgs e)
        {
            ClearSearch();
        }

        /// <summary>
        /// Order matters: SetModules first turns every module group back into a loading
        /// placeholder, then clearing the text fires TextChanged, which empties the filter and
        /// rebuilds the selected group. Other groups are rebuilt unfiltered when next selected.
        /// </summary>
        private void ClearSearch()
        {
            if (!string.IsNullOrEmpty(searchText.Text))
            {
                this.SetModules(m_moduleNodes);
                searchText.Text = "";
            }
            // The clear button is disabled and focus moves to the pane even when the text was
            // already empty.
            btnClear.Enabled = false;
            ultraExplorerBar.Focus();
        }

    }
}
