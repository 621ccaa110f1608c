/*
 * Shows and edits the definition of the report item selected in the Excel sheet: a row group, a
 * column group, a cell, or the sheet-level report item. The designer app hands over a
 * DesignEnvironment through EnvironmentChanged, and the pane subscribes to that environment's
 * events. A sheet selection or grid pick sets _currentItem, and UpdateUI then sets the heading,
 * the property controls and the visible tabs for that item type. RefreshGroups rebuilds both
 * grouping grids from the active sheet's layout, creates a fresh configuration context, restores
 * the given item and calls UpdateUI. Edits in the grids, check boxes, limit box and filters are
 * written back to the DefinitionItem and mark the environment modified. _lockEvents mutes
 * selection events while the pane itself selects ranges, and _referencingCell sends selections to
 * the cell-reference dialog instead.
 */
#region using

using WelraTro.Controls;
using WelraTro.Controls.Configuration;
using WelraTro.Controls.Report;
using static WelraTro.Framework.Resources;
using WelraTro.Reporting;
using WelraTro.Reporting.Report.Definition;
using WelraTro.Reporting.Report.Excel;
using WelraTro.Reporting.Rql;
using WelraTro.ReportDesigner.Mapping;
using WelraTro.ReportDesigner.Shared.ViewModels.Windows;
using WelraTro.ReportPlayer;
using static WelraTro.ReportPlayer.Logger;
using WelraTro.Toolkit;
using WelraTro.Toolkit.Forms;
using static WelraTro.Toolkit.Logger;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinTabControl;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

#endregion using

namespace WelraTro.ReportDesigner.Forms
	{
	public partial class DefinitionPane : UserControl
		{
		#region Private Fields

		/// <summary>
		/// Null until DesignerApp_EnvironmentChanged supplies an environment; its event handlers
		/// are unhooked and rehooked each time it is replaced.
		/// </summary>
		DesignEnvironment _env;
		/// <summary>
		/// The item whose definition is shown, or null when nothing is selected, in which case
		/// UpdateUI hides the tab control. Every assignment is paired with one to
		/// _storagePane.CurrentItem to keep the two in step.
		/// </summary>
		DefinitionItem _currentItem;
		/// <summary>
		/// While true, SheetSelectionChange returns at once, so selections made by this pane do not
		/// re-enter it and replace _currentItem.
		/// </summary>
		bool _lockEvents;
		CellReferenceDialog _cellReferenceDialog;
		/// <summary>
		/// True while the cell-reference dialog is open; sheet selections then fill in the dialog's
		/// address instead of changing the current item.
		/// </summary>
		bool _referencingCell;
		/// <summary>
		/// Built in RefreshGroups and shared with the filters and storage panes; cleared whenever
		/// the environment changes.
		/// </summary>
		ConfigurationContext _context;

		#endregion Private Fields

		#region Properties

		/// <summary>
		/// Reads through _env, so it needs an environment to be set.
		/// </summary>
		LayoutDefinition LayoutDefinition
			{
			get { return _env.ActiveSheetMapping.LayoutDefinition; }
			}

		/// <summary>
		/// The int is the Excel window handle. InitializeComponent must run first because every
		/// step below uses the designer's controls.
		/// </summary>
		public DefinitionPane(int hwnd)
			{
			InitializeComponent();
			// The designer keeps these row styles in the resources as layout settings, which Mono cannot apply.
			_functionsPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
			// Row 1 holds _columnsPane (added at cell 0,1); UpdateUI raises its height to 50 only
			// for column items, so it stays collapsed otherwise.
			_functionsPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 0));

			// Must be set before InitPaneWindowHandles, which reads Hwnd from it.
			ExcelWindow = new WindowWrapper(new IntPtr(hwnd));
			InitPaneWindowHandles();

			_sheet.Image = Img_form_blue_24;

			// Tabs are looked up by key; the MetaParameter tab gets no image.
			GetTab(DefinitionTab.Filters).Appearance.Image = Img_funnel_16;
			GetTab(DefinitionTab.Fields).Appearance.Image = Img_cell_16;
			GetTab(DefinitionTab.Specials).Appearance.Image = clock_16;
			GetTab(DefinitionTab.DrillTo).Appearance.Image = Img_power_drill_16;
			GetTab(DefinitionTab.Storage).Appearance.Image = Img_line_chart_16;

			InitFilterPanel(_filtersPanel);
			InitMetaParameterPanel(_metaParameterPanel);
			// The storage pane's history filters get the same lookup and parameter wiring as the
			// main filters panel.
			InitFilterPanel(_storagePane.HistoryFilters);

			// SelectCell is passed as a callback so the storage pane can ask the user to pick a
			// cell through the shared dialog.
			_storagePane.Init(SelectCell);

			// The function chosen in the specials pane goes straight into the current item's
			// selection element; it is dropped when nothing is selected.
			_specialsPane.FunctionChanged += (s, e) =>
				{
				if (_currentItem != null)
					_currentItem.SelectionElement.Function = e.Function;
				};

			_tabControl.DrawFilter = UltraHelper.NoFocusRectDrawFilter;
			_tabControl.Dock = DockStyle.Fill;
			toolTip.SetToolTip(_rows.Panel, RowGroupsTip);
			toolTip.SetToolTip(_columns.Panel, ColumnGroupsTip);

			// The environment arrives later through this event; until then _env stays null.
			Globals.GetDesignerApp(Hwnd).EnvironmentChanged += DesignerApp_EnvironmentChanged;
			}

		public WindowWrapper ExcelWindow { get; set; }

		/// <summary>
		/// Turns the wrapped handle back into the int given to the constructor.
		/// </summary>
		public int Hwnd
			{
			get { return ExcelWindow.Handle.ToInt32(); }
			}

		#region Env <=> Meta

		/// <summary>
		/// Fetched from the environment on each access; GetSelectionMeasures copies it to a local
		/// once per query.
		/// </summary>
		MetaInfo Meta
			{
			get { return _env.GetMeta(); }
			}

		/// <summary>
		/// Gives the four drop panes and the storage pane the window handle this pane was built
		/// with.
		/// </summary>
		void InitPaneWindowHandles()
			{
			foreach (DropPane pane in new DropPane[] {_fieldsPane, _columnsPane, _drillToPane, _specialsPane})
				{
				pane.SetWindowHandle(Hwnd);
				}

			_storagePane.SetWindowHandle(Hwnd);
			}

		/// <summary>
		/// Lookups are limited to dimensions and measures. A parameter change is pushed into the
		/// environment and then refreshed; an expression change only refreshes expressions.
		/// </summary>
		internal void InitFilterPanel(FiltersPanel panel)
			{
			panel.LookupStyle = LookupDialogStyles.Dimension | LookupDialogStyles.Measure;
			panel.LookupInvoker = GetLookup;
			panel.ParametersChanged += (s, e) =>
				{
				_env.UpdateParameters(e.Parameters);
				_env.RefreshParameters();
				};

			panel.ExpressionsChanged += (s, e) => _env.RefreshExpressions();
			}

		/// <summary>
		/// Parameter changes go to the environment as in InitFilterPanel, and a meta-parameter
		/// change re-runs UpdateUI through UpdateOnMetaParameterChange.
		/// </summary>
		internal void InitMetaParameterPanel(MetaParameterPane panel)
			{
			_metaParameterPanel.LookupInvoker = GetLookup;

			panel.ParametersChanged += (s, e) =>
				{
				_env.UpdateParameters(e.Parameters);
				_env.RefreshParameters();
				};

			panel.MetaParameterChanged += UpdateOnMetaParameterChange;
			}

		/// <summary>
		/// Chooses by context type: a drill-to lookup gets a new drill-to context for the current
		/// item, a parameter lookup gets the parameter context of the module named in the context,
		/// and an expression-node lookup stores the Excel styles on _context and returns null. Any
		/// other context also yields null.
		/// </summary>
		internal object GetLookup(object context)
			{
			if (context is LookupDrillToContext)
				{
				return _env.CreateDrillToContext("<dummy>", _currentItem);
				}
			var lpc = context as LookupParameterContext;
			if (lpc != null)
				{
				return ParametersPane.GetParameterContext(Meta.GetModuleInfo(lpc.UniqueName), Hwnd);
				}
			if (context is ExpressionTreeNodeContext)
				{
				var styles = DesignPane.GetExcelStyles();
				_context.ExcelStyles = styles;
				return null;
				}

			return null;
			}

		#endregion

		#endregion Properties

		#region Event Handlers

		/// <summary>
		/// Scales the grids for the screen DPI, then runs the size handler once so buttonPanel
		/// starts at the right height.
		/// </summary>
		private void DefinitionPane_Load(object sender, EventArgs e)
			{
			ScaleToWindowsZoomLevel();
			// Mono raises the split container's SizeChanged before it lays out its panels.
			hSplitContainer_SizeChanged(this, EventArgs.Empty);
			}

		/// <summary>
		/// Grid cells are defined at 96 DPI and scaled by the actual DPI, e.g. 18 px at 144 DPI
		/// gives 18 * 144 / 96 = 27 px. Both grids take the size computed from _rows.
		/// </summary>
		void ScaleToWindowsZoomLevel()
			{
			using (var graphics = CreateGraphics())
				{
				var width = (int) Math.Round(_rows.GridSize.Width * graphics.DpiX / 96);
				var height = (int) Math.Round(_rows.GridSize.Height * graphics.DpiY / 96);

				_columns.GridSize = _rows.GridSize = new Size(width, height);
				}
			}

		/// <summary>
		/// Closes any open cell dialog. When enabled again the groups are rebuilt, because
		/// selection events and RefreshGroups() are ignored while the pane is disabled.
		/// </summary>
		private void DefinitionPane_EnabledChanged(object sender, EventArgs e)
			{
			ReportingApp.LogVerbose($"Entered. Hwnd: {Hwnd}");

			CloseCellReferenceDialog();

			if (Enabled)
				RefreshGroups();
			}

		/// <summary>
		/// Old handlers are unhooked first so the replaced environment can no longer call into this
		/// pane. Storage data and the context are reset before the new environment is hooked, and
		/// groups are rebuilt only in design mode.
		/// </summary>
		void DesignerApp_EnvironmentChanged(object sender, EnvironmentChangedEventArgs e)
			{
			ReportingApp.LogVerbose($"Entered. Hwnd: {Hwnd}");

			CloseCellReferenceDialog();

			if (_env != null)
				{
				_env.ExpressionsChanged -= ExpressionsChanged;
				_env.KpisChanged -= KpisChanged;
				_env.DrillTosChanged -= DrillTosChanged;
				_env.DefinitionChanged -= DefinitionChanged;
				_env.ParametersChanged -= ParametersChanged;
				_env.ActiveSheetChanged -= ActiveSheetChanged;
				_env.SheetSelectionChange -= SheetSelectionChange;
				}

			_env = e.Environment;
			_storagePane.Clear();

			_context = null;
			_filtersPanel.Context = null;
			_storagePane.Context = null;

			if (_env != null)
				{
				_env.SheetSelectionChange += SheetSelectionChange;
				_env.ActiveSheetChanged += ActiveSheetChanged;
				_env.ParametersChanged += ParametersChanged;
				_env.DefinitionChanged += DefinitionChanged;
				_env.DrillTosChanged += DrillTosChanged;
				_env.KpisChanged += KpisChanged;
				_env.ExpressionsChanged += ExpressionsChanged;

				if (_env.IsInDesignMode)
					RefreshGroups();
				}
			}

		private void DrillTosChanged(object sender, EventArgs e)
			{
			ReportingApp.LogEnter();
			UpdateUI();
			}

		/// <summary>
		/// Returns early while locked or disabled.
		/// </summary>
		void SheetSelectionChange(object sender, SheetSelectionChangeEventArgs e)
			{
			if (_lockEvents || Enabled == false)
				return;

			ReportingApp.LogEnter();

			var range = new ExcelRange(ExcelHelper.Address(e.Target));

			// While a cell is being picked, only a cell range is copied into the dialog, as its
			// first cell in the dialog's absolute or relative form, and the current item is left
			// unchanged.
			if (_referencingCell)
				{
				if (range.IsCells)
					_cellReferenceDialog.CellAddress = range.FirstCell.ToString(_cellReferenceDialog.AbsoluteAddress);
				return;
				}

			// UpdateUI, called at the end, assigns _createStorage.Visible again from the license
			// and Meta.StorageDimensions alone, so this value is replaced.
			_createStorage.Visible = range.IsCells && HasBudgetLicense && _storagePane.StorageDimensions.Length > 0;

			_currentItem = e.Item;
			_storagePane.CurrentItem = e.Item;

			UpdateUI();
			}

		/// <summary>
		/// Queries the environment, so _env must be set.
		/// </summary>
		bool HasBudgetLicense
			{
			get { return _env.HasLicense("Budget"); }
			}

		/// <summary>
		/// Only one dialog exists at a time: any earlier one is closed first. onOk is handed to the
		/// dialog, which is shown modeless over the Excel window.
		/// </summary>
		void SelectCell(string range, Func<string, bool> onOk)
			{
			CloseCellReferenceDialog();

			_referencingCell = true;
			_cellReferenceDialog = new CellReferenceDialog(onOk)
				{
				CellAddress = range
				};
			_cellReferenceDialog.FormClosed += (s, e) =>
				{
				if (_referencingCell)
					{
					// Runs only when the user closes the dialog: CloseCellReferenceDialog clears
					// the flag before closing, so this reactivation is skipped then. It moves the
					// sheet selection back to the edited item's cell.
					ExcelHelper.GetCell(_env.ActiveSheet, _currentItem.Row, _currentItem.Column).Activate();
					_referencingCell = false;
					}
				};

			_cellReferenceDialog.Show(ExcelWindow);
			}

		/// <summary>
		/// A sheet switch or definition change needs the grids rebuilt; the parameter, expression,
		/// KPI and drill-to handlers below only refresh the view of the current item.
		/// </summary>
		void ActiveSheetChanged(object sender, EventArgs e)
			{
			ReportingApp.LogEnter();
			RefreshGroups();
			}

		void DefinitionChanged(object sender, EventArgs e)
			{
			ReportingApp.LogEnter();
			RefreshGroups();
			}

		void ParametersChanged(object sender, EventArgs e)
			{
			ReportingApp.LogEnter();
			UpdateUI();
			}

		void ExpressionsChanged(object sender, EventArgs e)
			{
			ReportingApp.LogEnter();
			UpdateUI();
			}

		void KpisChanged(object sender, EventArgs e)
			{
			ReportingApp.LogEnter();
			UpdateUI();
			}

		#endregion Event Handlers

		#region Private Methods

		/// <summary>
		/// Resets shared controls first, then sets each one by item type, binds filters for any
		/// item, and finally scrolls both grids to the active cell.
		/// </summary>
		public void UpdateUI()
			{
			var sw = Stopwatch.StartNew();
			ReportingApp.LogVerbose($"CurrentItem: {(_currentItem == null ? null : ExcelAddress.ToRangeString(_currentItem.Row, _currentItem.Column))}. Hwnd: {Hwnd}");

			string label = null;
			// Hidden by default; only row and column items show the limit.
			_limitLabel.Visible = _limit.Visible = false;
			_createStorage.Visible = HasBudgetLicense && Meta.StorageDimensions.Any();
			CloseCellReferenceDialog();

			if (_currentItem != null)
				{
				_fieldsPane.AllowOrdering = true;
				_fieldsPane.AllowDelete = true;
				_fieldsPane.AllowDrop = true;
				// Limit, expand and show-blank are editable only when the selection element has at
				// least one column.
				_properties.Enabled = _currentItem.SelectionElement.Columns.Count > 0;

				switch (_currentItem.Type)
					{
					case DefinitionItemType.Row:
						_sheet.Checked = false;
						// The matching grid group is selected and the other grid is cleared, so
						// only one group is highlighted.
						_rows.SelectedGroup = _rows.Items.Find(_currentItem.Id);
						_columns.SelectedGroup = null;
						_functionsPanel.RowStyles[1].Height = 0;

						_limitLabel.Visible = _limit.Visible = true;
						// Setting Value raises _limit_ValueChanged, which writes the same number
						// back to the item.
						_limit.Value = _currentItem.Limit;
						_expand.Visible = true;
						// CheckedChanged fires only if the value differs; then
						// _expand_CheckedChanged makes the limit controls follow it, otherwise
						// they stay visible from above.
						_expand.Checked = _currentItem.Expand;
						_showBlank.Visible = true;
						_showBlank.Checked = _currentItem.SelectionElement.LookupDriven;

						EnableTabs(showFilters: true, showFields: true, showSpecials: true, showDrillTo: false, showStorage: false, showMetaParameter: false);

						// E.g. bounds 5..5 give RowLocation with 5; bounds 3..7 give RowsLocation
						// with the range.
						var rows = ExcelRange.FromRows(_currentItem.Bounds.From, _currentItem.Bounds.To);
						label = (rows.RowCount == 1)
							            ? string.Format(RowLocation, rows.Row)
							            : string.Format(RowsLocation, rows);
						_fieldsPane.RefreshList(_currentItem);
						_specialsPane.RefreshList(_currentItem.SelectionElement.Function);
						break;

					case DefinitionItemType.Column:
						_sheet.Checked = false;
						_rows.SelectedGroup = null;
						_columns.SelectedGroup = _columns.Items.Find(_currentItem.Id);
						_functionsPanel.RowStyles[1].Height = 50;

						_limitLabel.Visible = _limit.Visible = true;
						_limit.Value = _currentItem.Limit;
						_expand.Visible = true;
						_expand.Checked = _currentItem.Expand;
						_showBlank.Visible = true;
						_showBlank.Checked = _currentItem.SelectionElement.LookupDriven;

						EnableTabs(showFilters: true, showFields: true, showSpecials: true, showDrillTo: false, showStorage: false, showMetaParameter: false);

						var columns = ExcelRange.FromColumns(_currentItem.Bounds.From, _currentItem.Bounds.To);
						label = (columns.ColumnCount == 1)
							        ? string.Format(ColumnLocation, ExcelAddress.ToRangeString(0, columns.Column))
							        : string.Format(ColumnsLocation, columns);
						_fieldsPane.RefreshList(_currentItem);
						_specialsPane.RefreshList(_currentItem.SelectionElement.Function);
						break;

					case DefinitionItemType.Cell:
						_sheet.Checked = false;
						_rows.SelectedGroup = null;
						_columns.SelectedGroup = null;
						_functionsPanel.RowStyles[1].Height = 0;

						// A cell's field list is fixed: no reordering, deleting or dropping.
						_fieldsPane.AllowOrdering = false;
						_fieldsPane.AllowDelete = false;
						_fieldsPane.AllowDrop = false;

						// Runs before HasStorageDimensions is read below.
						_storagePane.Populate();

						var hasValidMeasures = GetSelectionMeasures(_currentItem.SelectionElement).Any();
						var hasValidStorageDimensions = _storagePane.HasStorageDimensions;
						var hasValidSelections = _currentItem.HasSelections;

						// Filters and drill-to need selections, fields and specials need at least
						// one column that resolves in the metadata, and storage needs dimensions
						// plus the license checked in EnableTabs.
						EnableTabs(showFilters: hasValidSelections, showFields: hasValidMeasures, showSpecials: hasValidMeasures, showDrillTo: hasValidSelections, showStorage: hasValidStorageDimensions, showMetaParameter: false);

						_expand.Visible = false;
						_showBlank.Visible = false;
						label = string.Format(CellLocation, new ExcelRange(_currentItem.Row, _currentItem.Column));
						_fieldsPane.RefreshList(_currentItem);
						_specialsPane.RefreshList(_currentItem.SelectionElement.Function);
						_drillToPane.RefreshList(_currentItem);
						// GetInheritedAttributes is passed as a callback, so inheritance is worked
						// out when the storage pane asks for it.
						_storagePane.Attach(GetInheritedAttributes, _env.Definition.Parameters, _currentItem.SelectionElement.Columns.Count > 0);
						break;

					case DefinitionItemType.Report:
						_sheet.Checked = true;
						_rows.SelectedGroup = null;
						_columns.SelectedGroup = null;

						_metaParameterPanel.MetaParameterGroup = _currentItem.MetaParameters;
						_metaParameterPanel.Populate(_env.GetMeta(), _context);

						// The meta-parameter tab appears only when the item's group has at least
						// one entry.
						var hasValidMetaParameters = _metaParameterPanel.MetaParameterGroup.Count > 0;

						EnableTabs(showFilters: true, showFields: false, showSpecials: false, showDrillTo: false, showStorage: false, showMetaParameter: hasValidMetaParameters);

						_expand.Visible = false;
						_showBlank.Visible = false;
						label = SheetLocation;

						//none of the properties apply here
						_fieldsPane.RefreshList(null);
						_specialsPane.RefreshList(_currentItem.SelectionElement.Function);
						break;
					}
				// Shown first: under Mono a filter row's drop-downs bind only when it loads inside a shown panel.
				_tabControl.Visible = true;
				// Filters are bound for every item type.
				_filtersPanel.FilterGroups = _currentItem.SelectionElement.FilterGroups;
				_filtersPanel.Populate();
				}
			else
				{
				// With no item every pane is emptied and the whole tab control is hidden.
				_sheet.Checked = false;
				_rows.SelectedGroup = null;
				_columns.SelectedGroup = null;

				_filtersPanel.FilterGroups = null;
				_filtersPanel.Clear();

				_fieldsPane.RefreshList(null);
				_specialsPane.RefreshList(null);
				_drillToPane.RefreshList(null);

				_expand.Visible = false;
				_showBlank.Visible = false;
				label = string.Empty;
				_tabControl.Visible = false;
				}

			_groupLabel.Text = label;

			// Keeps both grids scrolled to the active cell's row and column.
			var activeCell = ExcelHelper.GetActiveCell();
			_rows.ScrollGroupIntoView(activeCell.Row);
			_columns.ScrollGroupIntoView(activeCell.Column);

			Performance.LogVerbose(sw);
			}

		/// <summary>
		/// Tab keys equal the enum names, e.g. DefinitionTab.DrillTo finds the tab keyed "DrillTo".
		/// </summary>
		UltraTab GetTab(DefinitionTab tab)
			{
			return _tabControl.Tabs[tab.ToString()];
			}

		void EnableTabs(bool showFilters, bool showFields, bool showSpecials, bool showDrillTo, bool showStorage, bool showMetaParameter)
			{
			GetTab(DefinitionTab.Filters).Visible = showFilters;
			GetTab(DefinitionTab.Fields).Visible = showFields;
			GetTab(DefinitionTab.Specials).Visible = showSpecials;
			GetTab(DefinitionTab.DrillTo).Visible = showDrillTo;
			// Storage also requires the budget license, whatever the caller asks.
			GetTab(DefinitionTab.Storage).Visible = showStorage && HasBudgetLicense;
			GetTab(DefinitionTab.MetaParameter).Visible = showMetaParameter;
			}

		void CloseCellReferenceDialog()
			{
			// Cleared before Close so the dialog's FormClosed handler does not reactivate the
			// item's cell.
			_referencingCell = false;

			if (_cellReferenceDialog != null)
				{
				_cellReferenceDialog.Close();
				_cellReferenceDialog = null;
				}
			}

		/// <summary>
		/// Keeps the modules of the element's columns that resolve in the metadata; unknown names
		/// are dropped.
		/// </summary>
		IEnumerable<ModuleInfo> GetSelectionMeasures(SelectionElement element)
			{
			var meta = Meta;
			return from item in element.Columns
					 let info = meta.GetModuleInfo(item.UniqueName)
					 where info != null
					 select info;
			}

		/// <summary>
		/// Collects the attributes the current cell inherits, starting from its own filter
		/// attributes.
		/// </summary>
		InheritedAttributes GetInheritedAttributes()
			{
			var attributes = _currentItem.FilterAttributes;
			var inherited = new InheritedAttributes(Meta);
			inherited.AddRange(attributes);

			// Invalid attributes found so far are removed from the current item itself.
			_currentItem.RemoveAttributes(inherited.InvalidAttributes);

			var bounds = _currentItem.Bounds;
			// Walks the layout items in order and stops at the first cell item. The storage
			// cell therefore inherits only from the sheet item and from items placed before any
			// cell item whose bounds contain its own.
			foreach (var item in LayoutDefinition.Items)
				{
				if (item.Type == DefinitionItemType.Cell)
					break;

				if (item.Type == DefinitionItemType.Report || item.Bounds.Contains(bounds, true))
					{
					inherited.AddRange(item.Attributes);
					inherited.AddRange(item.FilterAttributes);
					// Each contributing item loses the invalid attributes known at that point.
					item.RemoveAttributes(inherited.InvalidAttributes);
					}
				}

			// The user is told which attributes were removed, one per line, followed by the cell's
			// bounds.
			if (inherited.InvalidAttributes.Count > 0)
				{
				MsgBox.InfoBox(string.Join(Environment.NewLine, inherited.InvalidAttributes) + Environment.NewLine +
				        Environment.NewLine + string.Format("(Removed from {0} and ancestors)", bounds), "Invalid attributes");
				}

			return inherited;
			}

		/// <summary>
		/// Does nothing while disabled; DefinitionPane_EnabledChanged calls it again once enabled.
		/// </summary>
		void RefreshGroups()
			{
			if (Enabled)
				RefreshGroups(null);
			}

		/// <summary>
		/// Runs on the UI thread through SyncInvoke. The current item is cleared while the grids
		/// rebuild, then set to the given item, which is null from the parameterless overload,
		/// leaving nothing selected.
		/// </summary>
		void RefreshGroups(DefinitionItem currentItem)
			{
			UIHelper.SyncInvoke(this, delegate
				{
				Cursor = Cursors.WaitCursor;

				_currentItem = null;
				_storagePane.CurrentItem = null;
				_sheet.Checked = false;
				_rows.Items.Clear();
				_columns.Items.Clear();
				if (_env != null)
					{
					var sw = Stopwatch.StartNew();
					var layout = _env.ActiveSheetMapping.LayoutDefinition;
					foreach (var node in layout.GetItemsFlat(true))
						{
						// Level carries the nesting depth into the grid; cell and report items are
						// not shown in either grid.
						var item = new GroupingItem(node.Item.Id, node.Bounds.From, node.Bounds.To, node.Level, node.Item.Expand);
						switch (node.Type)
							{
							case DefinitionItemType.Row:
								_rows.Items.Add(item);
								break;
							case DefinitionItemType.Column:
								_columns.Items.Add(item);
								break;
							}
						}

					Performance.LogInfo(sw);

					// A new context is made on each rebuild and handed to the filters and storage
					// panes.
					_context = _env.CreateConfigurationContext();
					_filtersPanel.Context = _context;
					_storagePane.Context = _context;
					}

				_rows.UpdateGrid();
				_columns.UpdateGrid();

				_currentItem = currentItem;
				_storagePane.CurrentItem = currentItem;

				// The Excel selection is moved to the item before the UI is refreshed; SelectRange
				// locks events so this does not re-enter.
				SelectRange();
				UpdateUI();

				Cursor = Cursors.Default;
				});
			}

		/// <summary>
		/// Selects the current item's range in Excel. The previous lock state is restored rather
		/// than cleared, so a caller already holding the lock keeps it. A failed selection is only
		/// logged and the item stays current.
		/// </summary>
		void SelectRange()
			{
			if (_currentItem == null)
				return;

			bool state = _lockEvents;
			_lockEvents = true;
			try
				{
				((ExcelItemBounds)_currentItem.Bounds).Range.Select();
				}
			catch
				{
				ReportingApp.LogWarning($"Could not select range for item: {_currentItem}");
				}
			_lockEvents = state;
			}

		/// <summary>
		/// Applies a grid edit: a deleted group is removed by id, otherwise its bounds take the
		/// grid's new start and size. After marking the environment modified, groups are rebuilt
		/// with the changed item current, or none after a delete.
		/// </summary>
		private void GroupChanged(object sender, GroupChangedEventArgs e)
			{
			ReportingApp.LogEnter();

			SheetMapping sheetMapping = _env.ActiveSheetMapping;
			DefinitionItem item = null;

			if (e.Deleted)
				sheetMapping.LayoutDefinition.Items.Remove(e.Item.Id.ToString());
			else
				{
				item = sheetMapping.LayoutDefinition.Items[e.Item.Id.ToString()];
				item.Bounds.SetBounds(e.Item.From, e.Item.Size);
				}
			_env.SetModified(true);
			RefreshGroups(item);
			}

		/// <summary>
		/// Makes the picked group current and selects its range without rebuilding the grids.
		/// </summary>
		private void GroupSelected(object sender, GroupSelectedEventArgs e)
			{
			ReportingApp.LogEnter();

			SheetMapping sheetMapping = _env.ActiveSheetMapping;
			_currentItem = sheetMapping.LayoutDefinition.Items[e.Item.Id.ToString()];
			_storagePane.CurrentItem = _currentItem;
			_sheet.Checked = false;
			SelectRange();
			UpdateUI();
			}

		/// <summary>
		/// Switches to the sheet item unless it is already current. Events are locked while all
		/// cells are selected, so the resulting selection event does not replace the sheet item.
		/// </summary>
		private void _sheet_Click(object sender, EventArgs e)
			{
			ReportingApp.LogEnter();

			if (_currentItem == null || _currentItem.Type != DefinitionItemType.Report)
				{
				_lockEvents = true;
				SheetMapping sheetMapping = _env.ActiveSheetMapping;
				_currentItem = sheetMapping.LayoutDefinition.Items.SheetItem;
				_storagePane.CurrentItem = _currentItem;
				_env.ActiveSheet.Cells.Select();
				UpdateUI();
				_lockEvents = false;
				}
			}
		#endregion

		/// <summary>
		/// Writes the expand flag to both the definition item and its grid group; cell items are
		/// ignored.
		/// </summary>
		private void _expand_Click(object sender, EventArgs e)
			{
			ReportingApp.LogEnter();
			
			if (_currentItem == null)
				return;

			if (_currentItem.Type != DefinitionItemType.Cell)
				{
				_currentItem.Expand = _expand.Checked;
				GroupingItem groupingItem = _currentItem.Type == DefinitionItemType.Row
					                            ? _rows.Items.Find(_currentItem.Id)
					                            : _columns.Items.Find(_currentItem.Id);
				groupingItem.Expand = _currentItem.Expand;
				if (_currentItem.Type != DefinitionItemType.Report)
					_fieldsPane.RefreshList(_currentItem);

				_env.SetModified(true);
				}
			}

		/// <summary>
		/// Also raised by UpdateUI's own assignment; the limit is shown only when expanding.
		/// </summary>
		private void _expand_CheckedChanged(object sender, EventArgs e)
			{
			ReportingApp.LogEnter();

			if (_currentItem != null && _currentItem.Type != DefinitionItemType.Cell)
				_limitLabel.Visible = _limit.Visible = _expand.Checked;
			}

		/// <summary>
		/// Stores the show-blank choice as the element's LookupDriven flag.
		/// </summary>
		private void _showBlank_Click(object sender, EventArgs e)
			{
			ReportingApp.LogEnter();

			if (_currentItem != null)
				{
				_currentItem.SelectionElement.LookupDriven = _showBlank.Checked;
				_env.SetModified(true);
				}
			}

		/// <summary>
		/// Clicks mark the definition modified; ValueChanged below stores the number without doing
		/// so.
		/// </summary>
		private void _limit_Click(object sender, EventArgs e)
			{
			_env.SetModified(true);
			}

		private void _limit_ValueChanged(object sender, EventArgs e)
			{
			ReportingApp.LogEnter();
			if (_currentItem != null)
				_currentItem.Limit = (int) _limit.Value;
			}

		/// <summary>
		/// Entire rows make a row group and entire columns a column group; any other selection asks
		/// the user, where Yes means rows, No means columns and Cancel aborts.
		/// </summary>
		private void _createGroup_Click(object sender, EventArgs e)
		{
			var range = new ExcelRange(ExcelHelper.Address(ExcelHelper.Default.Selection));
			DialogResult result;

			if (range.IsEntireRows)
			{
				result = DialogResult.Yes;
			}
			else if (range.IsEntireColumns)
			{
				result = DialogResult.No;
			}
			else
			{
				result = new CreateGroupDialog()
					.ShowDialog(_env.ExcelContext.ExcelWindow);
			}

			if (result == DialogResult.Cancel)
				return;

			DefinitionItem item =null;

			if (result == DialogResult.Yes)
			{
				// The range is widened to whole rows, e.g. a selection in rows 3 to 5 gives a row
				// group starting at row 3 with height 3.
				range = range.EntireRow;
				item = _env.ActiveSheetMapping.AddItem(DefinitionItemType.Row, range.Row, 0, range.Height, 0);
			}
			else if (result == DialogResult.No)
			{
				range = range.EntireColumn;
				item = _env.ActiveSheetMapping.AddItem(DefinitionItemType.Column, 0, range.Column, range.Width, 0);
			}


			// The new item is made current only after OnDefinitionChanged returns.
			_env.OnDefinitionChanged();
			_currentItem = item;
			_storagePane.CurrentItem = item;
			SelectRange();
			UpdateUI();
		}

		/// <summary>
		/// A moved splitter changes the panel heights the same way a resize does.
		/// </summary>
		private void hSplitContainer_SplitterMoved(object sender, SplitterEventArgs e)
			{
			hSplitContainer_SizeChanged(sender, e);
			}

		/// <summary>
		/// Keeps buttonPanel as tall as hSplitContainer's first panel, which holds the column grid,
		/// plus its bottom margin, e.g. 60 + 3 = 63.
		/// </summary>
		private void hSplitContainer_SizeChanged(object sender, EventArgs e)
			{
			buttonPanel.Height = hSplitContainer.Panel1.Height + buttonPanel.Margin.Bottom;
			}

		/// <summary>
		/// A newly added filter gets an automatically created parameter. If one is created, the
		/// condition is rewritten to use it, keeping a period function when present. Parameters are
		/// refreshed only when their count changed. Every change reconfigures meta-parameters and
		/// marks the definition modified.
		/// </summary>
		private void _filtersPanel_FiltersChanged(object sender, FiltersChangedEventArgs e)
			{
			if (e.ChangeType == ChangeType.Added)
			{
					var module = Meta.GetModuleInfo(e.Info.UniqueName);
					int count = _env.Definition.Parameters.Count;

					Parameter parameter = _env.AutoCreateParameter(module, false, true);
					if (parameter != null)
					{

						string func, period;
						e.Info.Condition = ExpressionTokens.GetPeriodFunction(e.Info.Condition, out func, out period)
							? ExpressionTokens.GetPeriodFunctionToken(func, parameter.Name)
							: ExpressionTokens.GetParameterToken(parameter.Name, Meta.IsTreeDimension(e.Info));
					}

					if (count != _env.Definition.Parameters.Count)
						_env.RefreshParameters();
				}
			_env.ConfigureMetaParameter(false);
			_env.SetModified(true);
			}

		/// <summary>
		/// Re-runs UpdateUI so the meta-parameter tab's visibility follows the changed group.
		/// </summary>
		void UpdateOnMetaParameterChange(object sender, MetaParameterChangedEventArgs args)
			{
			UpdateUI();
			}

		/// <summary>
		/// Adds a storage cell item at the selection's Row and Column, makes it current and selects
		/// it.
		/// </summary>
		void _createStorage_Click(object sender, EventArgs e)
			{
			var range = new ExcelRange(ExcelHelper.Address(ExcelHelper.Default.Selection));

			var item = _env.ActiveSheetMapping.AddItem(DefinitionItemType.Cell, range.Row, range.Column, 1, 0);
			_env.OnDefinitionChanged();
			_currentItem = item;
			_storagePane.CurrentItem = item;
			SelectRange();
			UpdateUI();
			}
		}
	}
