/*
 * A three-page wizard dialog that creates or edits a report Parameter held by a
 * ParameterWizardContext. Page 0 takes the name and prompt. Page 1 picks a parameter type from
 * GradientPanel tiles whose Tag strings carry the type and a data-type filter. Page 2 sets the
 * options, the default value and the lookup filter. The overridden LoadWizard, ValidatePage,
 * ShowPage and FinishWizard share the selected type panel and the ModuleInfo property, which can
 * switch to a mapped tree dimension. FinishWizard writes the collected values into the context's
 * parameter and adds that parameter to the collection when it is new.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Framework = WelraTro.Framework;
using WelraTro.Toolkit;
using MsgBox = WelraTro.Toolkit.Forms.MsgBox;
using WelraTro.Toolkit.Data;
using WelraTro.Toolkit.Forms;
using Resources = WelraTro.Framework.Resources;
using WelraTro.Reporting;
using WelraTro.Reporting.Report.Definition;
using WelraTro.Reporting.Period;

namespace WelraTro.Controls.Report
{
    /// <summary>
    /// Values flow through _context.CurrentParameter, which stays null for a new parameter until
    /// page 0 validates.
    /// </summary>
    public class ParameterWizard : WizardDialog
    {
        /// <summary>
        /// Supplies the parameter collection, the edited parameter, the attribute's ModuleInfo, the
        /// module info provider and the data manager.
        /// </summary>
        private readonly ParameterWizardContext _context;
        /// <summary>
        /// The page panel currently docked in _pagePanel, or null before the first page is shown;
        /// RemoveCurrentPage returns it to its tab page.
        /// </summary>
        private Panel _currentPanel;
        /// <summary>
        /// The type panel chosen last, or null until a panel is selected or loaded from an existing
        /// parameter; UpdateOptions and FinishWizard read its Tag through GetParameterType.
        /// </summary>
        private GradientPanel _parameterType;
        /// <summary>
        /// True when the context's attribute is itself a tree dimension; ModuleInfo then never
        /// switches to _treeInfo.
        /// </summary>
        private readonly bool _isTree;
        /// <summary>
        /// Computed once in the constructor, then passed to the lookup dialog and stored on the
        /// saved parameter.
        /// </summary>
        private readonly bool _isPeriod;
        private readonly ModuleInfo _treeInfo;

        public ParameterWizard(ParameterWizardContext context)
        {
            // Must run first, because it creates the buttons and header whose images are set next.
            InitializeComponent();
            button5.Image = Resources.Img_view_16;
            _filterLookup.Image = Resources.Img_view_16;
            _defaultLookup.Image = Resources.Img_view_16;
            _displayFieldLookup.Image = Resources.Img_view_16;
            _header.Image = Resources.Img_gear_view_32;

            _context = context;
            // _treeInfo stays null when the attribute maps to no tree dimension; page 1 then hides
            // the tree panel for non-tree attributes.
            var treeDimensionInfo = _context.ModuleInfoProvider.MapTreeDimension(_context.ModuleInfo);
            if (treeDimensionInfo != null)
                _treeInfo = _context.ModuleInfoProvider.GetModuleInfo(treeDimensionInfo.TreeDimensionAttribute.UniqueName);

            _isTree = _context.ModuleInfoProvider.IsTreeDimension(_context.ModuleInfo);
            // ModuleInfo is read here before any type panel is selected, so UseTree is false and
            // this resolves to the context's own attribute.
            _isPeriod = _context.ModuleInfoProvider.IsPeriodDimension(ModuleInfo);
        }

        /// <summary>
        /// Reads and writes through the context, so the caller sees the parameter created on page 0
        /// and every change FinishWizard makes.
        /// </summary>
        private Parameter Parameter
        {
            get { return _context.CurrentParameter; }
            set { _context.CurrentParameter = value; }
        }

        /// <summary>
        /// When the attribute is not itself a tree but the tree panel is selected, everything
        /// downstream (source attribute, data type, lookups, loop) switches to the mapped tree
        /// dimension.
        /// </summary>
        private ModuleInfo ModuleInfo
        {
            get
            {
                // A tree attribute always uses its own info, even while the tree panel is
                // selected.
                if (_isTree)
                    return _context.ModuleInfo;

                // For a non-tree attribute with a mapped tree, selecting the tree panel makes this
                // return _treeInfo; any other panel, or no panel, returns the context's attribute.
                return UseTree ? _treeInfo : _context.ModuleInfo;
            }
        }

        private bool UseTree
        {
            // Compares references, so this is true only while the tree panel is the current
            // selection.
            get { return _parameterType == _typeTreeList; }
        }

        protected override int PageCount
        {
            // One wizard page per designer tab page; InitializeComponent adds three.
            get { return _tabPages.TabCount; }
        }

        protected override void LoadWizard()
        {
            // A non-null current parameter means an existing one is being edited, and its stored
            // values fill the controls.
            if (Parameter != null)
            {
                _caption.Text = Resources.ModifyParameter;
                _name.Text = Parameter.Name;
                _prompt.Text = Parameter.Prompt;
                // GetParameterPanel returns null when no panel's Tag names the saved type; page 1
                // then preselects as it does for a new parameter.
                _parameterType = GetParameterPanel(Parameter.ParameterType);

                _markAll.Checked = Parameter.CheckAll;
                _allowEmpty.Checked = Parameter.AllowBlank;
                _allowMulti.Checked = Parameter.MultiSelection;
                // Any non-empty loop attribute means looping was on.
                _loop.Checked = !string.IsNullOrEmpty(Parameter.Loop);
                _hidden.Checked = Parameter.Hidden;
                // Because _parameterType is already set, a saved tree type makes ModuleInfo
                // resolve to the mapped tree here. Without a loop module, ResetDisplayField
                // rewrites Parameter.Loop: to the current attribute when looping was on, to null
                // when it was off.
                if (_context.LoopModuleInfo != null)
                    _displayField.Text = _context.LoopModuleInfo.GetDisplayName();
                else
                    ResetDisplayField();

                // Date defaults are written as quoted 'yyyy-MM-dd' text, the form FinishWizard
                // strips and converts back.
                _defaultValue.Text = Parameter.Default is DateTime ? string.Format("'{0:yyyy-MM-dd}'", (DateTime) Parameter.Default) : Parameter.Default?.ToString();
                _filterValue.Text = Parameter.LookupFilter;
            }
            else
            {
                // GetUniqueName derives a free name from the context's default name, and the
                // prompt wraps the same default in a resource format string.
                _name.Text = _context.Parameters.GetUniqueName(_context.DefaultName);
                _prompt.Text = string.Format(Resources.ParameterDefaultPrompt, _context.DefaultName);

                _allowEmpty.Checked = _context.AllowEmpty;
                _allowMulti.Checked = _context.MultiSelection;
                _loop.Checked = false;
                _displayField.Text = null;
                _defaultValue.Text = _context.DefaultValue;
            }

            // The list is filled from the localized PeriodRangeNoFuture values; each item exposes
            // Name for display and Value for SelectedValue.
            _dateRange.DataSource = Toolkit.Localizer.LocalizeEnum(typeof(PeriodRangeNoFuture));
            _dateRange.DisplayMember = "Name";
            _dateRange.ValueMember = "Value";
            // Hooked after the data source is set, so filling the list does not fire the handler.
            _dateRange.SelectedValueChanged += DateRange_SelectedValueChanged;

            // Shows the first of the designer items in the drop-down type panel's combo box.
            _dropDown.SelectedIndex = 0;

            // Expands the sample tree in the tree panel so all of its designer nodes are visible.
            _treeView.ExpandAll();

            // Editing keeps the name fixed; ShowPage then focuses the prompt instead of the name.
            if (_context.EditExisting)
                _name.Enabled = false;
        }

        /// <summary>
        /// Only pages 0 and 2 have checks; returning false keeps the wizard on the current page.
        /// </summary>
        protected override bool ValidatePage()
        {
            // The trimmed name text is passed through GetValidName, and an empty result counts as
            // no name.
            string newName = Parameter.GetValidName(_name.Text.Trim());
            switch (CurrentPage)
            {
                case 0:
                    if (string.IsNullOrEmpty(newName))
                    {
                        MsgBox.ErrorBox(this, Resources.PleaseEnterName);
                        return false;
                    }

                    // For a new parameter the name must be unique, and the Parameter object is
                    // created here, so later pages can rely on it being non-null. When editing,
                    // the name box is disabled and the name stays as it was.
                    if (!_context.EditExisting)
                    {
                        // The check uses the normalized name, so two entries that normalize to the
                        // same text collide.
                        if (_context.Parameters.Contains(newName))
                        {
                            // The message format takes a line break as its argument.
                            MsgBox.ErrorBox(this, string.Format(Resources.NameAlreadyExists, Environment.NewLine));
                            return false;
                        }

                        // The prompt from page 0 is stored now, and FinishWizard writes it again
                        // later.
                        Parameter = new Parameter(newName, _prompt.Text);
                    }
                    break;

                case 2:
                    // A hidden parameter cannot be prompted for, so it needs a default value.
                    if (_hidden.Checked && string.IsNullOrEmpty(_defaultValue.Text))
                    {
                        MsgBox.ErrorBox(this, Resources.EnterDefaultValue);
                        return false;
                    }
                    break;
            }
            // Pages without a case always pass.
            return true;
        }

        protected override int ShowPage(int page)
        {
            // Every path through ShowPage ends in SetCurrentPage, which resumes the layout
            // suspended here.
            RemoveCurrentPage();

            switch (page)
            {
                // For a new parameter, returning to page 0 drops any type choice so page 1
                // proposes a fresh one.
                case 0:
                    if (!_context.EditExisting)
                    {
                        if (_parameterType != null)
                            _parameterType.Selected = false;
                        _parameterType = null;
                    }
                    break;

                case 1:
                    // A tree attribute can only be a tree parameter, so every other panel is
                    // hidden and the tree panel is forced on.
                    if (_isTree)
                    {
                        // Each child is cast to GradientPanel, so _typePanel must hold only type
                        // panels.
                        foreach (GradientPanel panel in _typePanel.Controls)
                            panel.Visible = false;

                        _typeTreeList.Visible = true;
                        _typeTreeList.Selected = true;
                    }
                    else
                    {
                        foreach (GradientPanel panel in _typePanel.Controls)
                        {
                            var dataTypes = GetDataTypeFilter(panel);
                            // A panel is hidden when its filter text contains the attribute's data
                            // type name, e.g. filter "Number|Text" hides the date panels for
                            // Number and Text attributes.
                            panel.Visible = !dataTypes.Contains(ModuleInfo.DataType.ToString());
                        }

                        // The loop above always shows the tree panel, because its Tag has no
                        // filter, so this line alone decides whether it is offered.
                        _typeTreeList.Visible = _treeInfo != null;
                        // The preselection order is: previous choice, plain entry for measures,
                        // date range or date for temporal attributes, otherwise lookup.
                        if (_parameterType != null)
                            _parameterType.Selected = true;
                        else if (ModuleInfo.IsMeasure)
                            _typeEdit.Selected = true;
                        else if (ModuleInfo.DataType == ModuleAttributeDataType.DateTime)
                        {
                            // Reached only when there is no prior choice, for example an edited
                            // parameter whose saved type matched no panel. Parameter is non-null
                            // here because page 0 creates it for a new parameter.
                            if (Parameter.ParameterType == ParameterType.PeriodSelection)
                                _typeDateRange.Selected = true;
                            else
                                _typeDate.Selected = true;
                        }
                        else
                            _typeLookup.Selected = true;
                    }
                    break;

                // Every option is disabled first, and UpdateOptions then enables only those the
                // chosen type supports, so no state carries over from an earlier type.
                case 2:
                    _markAll.Enabled = false;
                    _allowEmpty.Enabled = false;
                    _allowMulti.Enabled = false;
                    _loop.Enabled = false;
                    _hidden.Enabled = false;
                    // The default boxes start enabled; only the Edit case turns them off.
                    _defaultValue.Enabled = true;
                    _defaultLookup.Enabled = true;

                    UpdateOptions();
                    break;
            }

            SetCurrentPage(page);
            // Focus is set after the panel is docked, so the box being focused is on screen.
            if (page == 0)
            {
                if (_context.EditExisting)
                    _prompt.Select();
                else
                    _name.Select();
            }
            return page;
        }

        /// <summary>
        /// Sets the option check boxes to match the chosen parameter type; types with no case leave
        /// them as the page reset set them.
        /// </summary>
        private void UpdateOptions()
        {
            // Read from the Tag of the selected panel on every call, so the options follow the
            // latest choice on page 1.
            var parameterType = GetParameterType(_parameterType);
            switch (parameterType)
            {
                // These types only clear the boxes; the page reset has already left them all
                // disabled.
                case ParameterType.PeriodSelection:
                case ParameterType.DropDown:
                    _markAll.Checked = false;
                    _allowEmpty.Checked = false;
                    _allowMulti.Checked = false;
                    _loop.Checked = false;
                    _hidden.Checked = false;
                    break;

                case ParameterType.MultiList:
                    _markAll.Enabled = true;
                    _allowEmpty.Enabled = true;
                    // A check list is always multi-select; the box stays disabled but checked.
                    _allowMulti.Checked = true;
                    _loop.Enabled = true;
                    _hidden.Checked = false;
                    break;

                case ParameterType.DatePicker:
                    _markAll.Checked = false;
                    _allowEmpty.Enabled = true;
                    _allowMulti.Checked = false;
                    _loop.Checked = false;
                    _hidden.Enabled = true;
                    break;

                case ParameterType.Tree:
                    _markAll.Checked = false;
                    _allowEmpty.Checked = false;
                    _allowMulti.Checked = false;
                    _loop.Checked = false;
                    _hidden.Checked = false;
                    break;

                // Clearing the box makes its Text empty, so FinishWizard stores a null default for
                // an Edit parameter.
                case ParameterType.Edit:
                    _defaultValue.Text = null;
                    _defaultValue.Enabled = false;
                    _defaultLookup.Enabled = false;
                    _markAll.Checked = false;
                    _allowEmpty.Checked = false;
                    _allowEmpty.Enabled = false;
                    _allowMulti.Checked = false;
                    _allowMulti.Enabled = false;
                    _loop.Enabled = true;
                    _hidden.Checked = false;
                    _hidden.Enabled = false;
                    break;

                case ParameterType.LookupEdit:
                    _markAll.Checked = false;
                    _allowEmpty.Enabled = true;
                    _allowMulti.Enabled = true;
                    _loop.Enabled = true;
                    _hidden.Enabled = true;
                    break;

                default:
                    break;
            }

            // Looping forbids blanks and disables the multi-select choice; multi-select is forced
            // on except for Text and Tree. The display field can be chosen only when the type is
            // not Text.
            if (_loop.Checked)
            {
                _allowEmpty.Enabled = false;
                _allowEmpty.Checked = false;
                _allowMulti.Enabled = false;
                // For example, LookupEdit with looping checked turns multi-select on, while Edit
                // or Tree turns it off.
                _allowMulti.Checked = parameterType != ParameterType.Edit && parameterType != ParameterType.Tree;
                _displayField.Enabled = parameterType != ParameterType.Edit;
                _displayFieldLookup.Enabled = parameterType != ParameterType.Edit;
            }
            else
            {
                // Without looping, the display field cannot be changed, though it keeps its text.
                _displayField.Enabled = false;
                _displayFieldLookup.Enabled = false;
            }
        }

        /// <summary>
        /// Points the loop at the current attribute when looping is checked, or clears it
        /// otherwise, and shows that attribute's name.
        /// </summary>
        private void ResetDisplayField()
        {
            // Dereferences Parameter, so it runs only once a parameter exists. ModuleInfo follows
            // the tree choice, so the loop can name the mapped tree dimension.
            Parameter.Loop = _loop.Checked ? ModuleInfo.UniqueName : null;
            // The name is shown even when looping is off; UpdateOptions then disables the box.
            _displayField.Text = ModuleInfo.GetDisplayName();
        }

        /// <summary>
        /// Suspends layout even when nothing is shown yet; SetCurrentPage does the matching
        /// ResumeLayout, so the two must always run as a pair. This must run while CurrentPage
        /// still names the page being left, because the panel goes back to that tab page.
        /// </summary>
        private void RemoveCurrentPage()
        {
            _pagePanel.SuspendLayout();
            if (_currentPanel == null) return;
            _pagePanel.Controls.Remove(_currentPanel);
            _tabPages.TabPages[CurrentPage].Controls.Add(_currentPanel);
            _currentPanel = null;
        }

        /// <summary>
        /// Each tab page holds its panel as its only first control; the panel is lifted out and
        /// docked into _pagePanel, and RemoveCurrentPage puts it back. Controls[0] must be that
        /// panel or the cast fails.
        /// </summary>
        private void SetCurrentPage(int page)
        {
            _currentPanel = (Panel)_tabPages.TabPages[page].Controls[0];
            _tabPages.TabPages[page].Controls.RemoveAt(0);

            // Fill docking makes the page occupy the whole host panel.
            _currentPanel.Dock = DockStyle.Fill;
            _pagePanel.Controls.Add(_currentPanel);
            _pagePanel.ResumeLayout();
        }

        /// <summary>
        /// Reached only after page 0 has validated, which is where a new Parameter is created; a
        /// null here means that step was skipped.
        /// </summary>
        protected override void FinishWizard()
        {
            if (Parameter == null)
                throw new Exception("Parameter property is null");

            // This reads the type from the selected panel; Parameter.ParameterType is only
            // overwritten here.
            var parameterType = GetParameterType(_parameterType);
            Parameter.Prompt = _prompt.Text;
            Parameter.ParameterType = parameterType;
            Parameter.Hidden = _hidden.Checked;
            // ModuleInfo is read after page 1, so a chosen tree panel stores the mapped tree
            // attribute as the source.
            Parameter.Source.Attribute = ModuleInfo.UniqueName;
            Parameter.IsPeriod = _isPeriod;

            Parameter.AllowBlank = _allowEmpty.Checked;
            Parameter.MultiSelection = _allowMulti.Checked;
            // A date range stores a PeriodInterval; every other type uses the attribute's own data
            // type.
            var dataType = parameterType == ParameterType.PeriodSelection ? typeof(PeriodInterval) : ModuleInfo.GetDataType();

            // Dates are shown as a quoted 'yyyy-MM-dd' value by LoadWizard, so the quotes are
            // stripped before conversion.
            var defaultValue = _defaultValue.Text.Trim();
            // Both single and double quotes are removed from both ends, and only for DateTime
            // attributes.
            if (dataType == typeof(DateTime))
                defaultValue = defaultValue.Trim('\'', '\"');

            // An empty box clears the default. Only a single-valued, non-period value that is not
            // a "{...}" expression is converted to the attribute's type; everything else is kept
            // as text. Convert.ChangeType throws when the text does not fit the type.
            if (defaultValue == string.Empty)
                Parameter.Default = null;
            else if (parameterType != ParameterType.PeriodSelection && !Parameter.MultiSelection && !IsExpression(defaultValue))
                Parameter.Default = Convert.ChangeType(defaultValue, dataType);
            else
                Parameter.Default = defaultValue;

            var filter = _filterValue.Text.Trim();
            // Blank filter text is stored as null rather than as an empty string.
            Parameter.LookupFilter = string.IsNullOrEmpty(filter) ? null : filter;

            // Stores the same type that was used to convert the default above.
            Parameter.SetDataType(dataType);

            // The loop attribute is kept only when looping was both allowed for this type and
            // chosen.
            if (!_loop.Enabled || !_loop.Checked)
                Parameter.Loop = null;

            // CheckAll is written only for types that enable it, so other types keep the value
            // they had.
            if (_markAll.Enabled)
                Parameter.CheckAll = _markAll.Checked;

            // An existing parameter is already in the collection and is changed in place.
            if (!_context.EditExisting)
                _context.Parameters.Add(Parameter);
        }

        /// <summary>
        /// An expression is any text whose first non-blank character is "{".
        /// </summary>
        private static bool IsExpression(string val)
        {
            // Leading blanks are skipped, so "  {x}" counts as an expression; a closing brace is
            // not required.
            return val.TrimStart().StartsWith("{");
        }

        /// <summary>
        /// The chosen expression replaces the box text only when the dialog ends with OK.
        /// </summary>
        private void ShowLookup(TextBox value)
        {
            // The dialog starts from the box's current text and is scoped to the current
            // attribute.
            var lookupDialog = new LookupDialog(_context.DataManager, value.Text)
            {
                LookupContext = ModuleInfo.UniqueName,
                IsPeriod = _isPeriod
            };

            // The cache key is set to the attribute before the dialog opens so lookups use that
            // attribute's data.
            _context.DataManager.CacheKey = ModuleInfo.UniqueName;
            if (lookupDialog.ShowDialog(this) == DialogResult.OK)
                value.Text = lookupDialog.Expression;

            // Disposed explicitly, because a form shown with ShowDialog is not disposed when it
            // closes.
            lookupDialog.Dispose();
        }

        /// <summary>
        /// Returns null when no panel carries the given type.
        /// </summary>
        private GradientPanel GetParameterPanel(ParameterType type)
        {
            // Panels are searched in _typePanel order, so the first matching Tag wins.
            foreach (GradientPanel parameterPanel in _typePanel.Controls)
            {
                if (GetParameterType(parameterPanel) == type)
                    return parameterPanel;
            }

            return null;
        }

        /// <summary>
        /// Tag holds "ParameterType[,filter]"; the first part must parse as a ParameterType name.
        /// For "PeriodSelection,Number|Text" this yields PeriodSelection.
        /// </summary>
        private static ParameterType GetParameterType(GradientPanel panel)
        {
            // A Tag with no comma, such as "Tree", comes back whole from Split, so the entire tag
            // is parsed.
            return TypeUtils.EnumParse<ParameterType>(((string)panel.Tag).Split(',')[0]);
        }

        /// <summary>
        /// Returns the part after the comma, or an empty string when the tag has none, so such
        /// panels are never hidden by data type.
        /// </summary>
        private string GetDataTypeFilter(GradientPanel type)
        {
            var parts = ((string)type.Tag).Split(',');

            // For example, "Edit,DateTime" yields "DateTime", so ShowPage hides the Edit panel for
            // date attributes.
            return parts.Length > 1 ? parts[1] : string.Empty;
        }

        /// <summary>
        /// Keeps the type panels mutually exclusive; deselect events are ignored so clearing the
        /// old panel does not recurse into a change.
        /// </summary>
        private void ParameterType_SelectedChanged(object sender, EventArgs e)
        {
            var panel = (GradientPanel)sender;
            if (!panel.Selected) return;

            // Reselecting the panel that is already current leaves it untouched.
            if (_parameterType != null && _parameterType != panel)
                _parameterType.Selected = false;

            _parameterType = panel;

        }

        /// <summary>
        /// A label click selects its parent panel, which fires ParameterType_SelectedChanged.
        /// </summary>
        private void ParameterTypeLabel_Click(object sender, EventArgs e)
        {
            // The sender's direct parent must be the type panel, or the cast fails.
            var panel = (GradientPanel)((Control)sender).Parent;
            panel.Selected = true;
        }

        private void DateRange_SelectedValueChanged(object sender, EventArgs e)
        {
            // A null selection reads as the default value; None leaves the date pickers as they
            // are.
            var value = ((PeriodRange?)_dateRange.SelectedValue).GetValueOrDefault();
            if (value == PeriodRange.Custom) return;

            // The calculator turns the chosen range into start and end dates, which are shown in
            // the two pickers.
            var calculator = new PeriodCalculator();
            var period = calculator.GetPeriod(value);

            _startDate.Value = period.StartDate;
            _endDate.Value = period.EndDate;
        }

        private void DefaultLookup_Click(object sender, EventArgs e)
        {
            ShowLookup(_defaultValue);
        }

        private void FilterLookup_Click(object sender, EventArgs e)
        {
            ShowLookup(_filterValue);
        }

        private void Loop_Click(object sender, EventArgs e)
        {
            // The order matters: the loop attribute follows the new check state before
            // UpdateOptions recomputes the dependent boxes.
            ResetDisplayField();
            UpdateOptions();
        }

        /// <summary>
        /// The display field is read-only, so Delete or Backspace is the way to go back to the
        /// current attribute.
        /// </summary>
        private void DisplayField_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete || e.KeyCode == Keys.Back)
                ResetDisplayField();
        }

        private void DisplayFieldLookup_Click(object sender, EventArgs e)
        {
            // Lists attributes from the same data manager that the value lookups use.
            var lookupDialog = new LookupAttributeDialog(_context.DataManager);
            if (lookupDialog.ShowDialog(this) == DialogResult.OK)
            {
                // OK with no attribute chosen means go back to the current attribute.
                if (lookupDialog.SelectedAttribute == null)
                    ResetDisplayField();
                else
                {
                    // The attribute's Name is shown, and its Value is stored as the loop
                    // attribute.
                    _displayField.Text = lookupDialog.SelectedAttribute.Name;
                    Parameter.Loop = lookupDialog.SelectedAttribute.Value;
                }
            }
            // Disposed on its own, because ShowDialog leaves the form undisposed.
            lookupDialog.Dispose();
        }


        protected override void Dispose(bool disposing)
        {
            // components holds the tool tip, which is released together with the container.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Builds the three page panels inside tab pages and the seven type panels whose Tag
        /// strings GetParameterType and GetDataTypeFilter parse. It also wires the labels, panels,
        /// lookup buttons, loop box and display field to the handlers above.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.Label label1;
            System.Windows.Forms.Label label2;
            System.Windows.Forms.Label labelEdit;
            System.Windows.Forms.Label labelLookup;
            System.Windows.Forms.Label labelDateRange;
            System.Windows.Forms.DateTimePicker dateTimePicker7;
            System.Windows.Forms.Label labelDate;
            System.Windows.Forms.Label labelDropdown;
            System.Windows.Forms.Label labelCheckList;
            System.Windows.Forms.CheckedListBox checkedListBox1;
            System.Windows.Forms.GroupBox groupBox2;
            System.Windows.Forms.Label label7;
            System.Windows.Forms.Label label6;
            System.Windows.Forms.GroupBox groupBox5;
            System.Windows.Forms.Label label5;
            System.Windows.Forms.Label labelTree;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ParameterWizard));
            this._filterLookup = new System.Windows.Forms.Button();
            this._filterValue = new System.Windows.Forms.TextBox();
            this._markAll = new System.Windows.Forms.CheckBox();
            this._defaultLookup = new System.Windows.Forms.Button();
            this._defaultValue = new System.Windows.Forms.TextBox();
            this._name = new System.Windows.Forms.TextBox();
            this._prompt = new System.Windows.Forms.TextBox();
            this._optionsGroup = new System.Windows.Forms.GroupBox();
            this._hidden = new System.Windows.Forms.CheckBox();
            this._displayField = new System.Windows.Forms.TextBox();
            this._displayFieldLookup = new System.Windows.Forms.Button();
            this._loop = new System.Windows.Forms.CheckBox();
            this._allowMulti = new System.Windows.Forms.CheckBox();
            this._allowEmpty = new System.Windows.Forms.CheckBox();
            this._dropDown = new System.Windows.Forms.ComboBox();
            this._header = new ListHeader();
            this._tabPages = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.page1 = new System.Windows.Forms.Panel();
            this._caption = new System.Windows.Forms.Label();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.page2 = new System.Windows.Forms.Panel();
            this.label3 = new System.Windows.Forms.Label();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.panel5 = new System.Windows.Forms.Panel();
            this._typePanel = new System.Windows.Forms.FlowLayoutPanel();
            this._typeEdit = new GradientPanel();
            this.textBox4 = new System.Windows.Forms.TextBox();
            this._typeLookup = new GradientPanel();
            this.button5 = new System.Windows.Forms.Button();
            this.textBox5 = new System.Windows.Forms.TextBox();
            this._typeDateRange = new GradientPanel();
            this._endDate = new System.Windows.Forms.DateTimePicker();
            this._startDate = new System.Windows.Forms.DateTimePicker();
            this._dateRange = new System.Windows.Forms.ComboBox();
            this._typeDate = new GradientPanel();
            this._typeDropDown = new GradientPanel();
            this._typeCheckList = new GradientPanel();
            this._typeTreeList = new GradientPanel();
            this._treeView = new System.Windows.Forms.TreeView();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.page3 = new System.Windows.Forms.Panel();
            this.label4 = new System.Windows.Forms.Label();
            this._pagePanel = new System.Windows.Forms.Panel();
            this.ToolTip = new System.Windows.Forms.ToolTip(this.components);
            label1 = new System.Windows.Forms.Label();
            label2 = new System.Windows.Forms.Label();
            labelEdit = new System.Windows.Forms.Label();
            labelLookup = new System.Windows.Forms.Label();
            labelDateRange = new System.Windows.Forms.Label();
            dateTimePicker7 = new System.Windows.Forms.DateTimePicker();
            labelDate = new System.Windows.Forms.Label();
            labelDropdown = new System.Windows.Forms.Label();
            labelCheckList = new System.Windows.Forms.Label();
            checkedListBox1 = new System.Windows.Forms.CheckedListBox();
            groupBox2 = new System.Windows.Forms.GroupBox();
            label7 = new System.Windows.Forms.Label();
            label6 = new System.Windows.Forms.Label();
            groupBox5 = new System.Windows.Forms.GroupBox();
            label5 = new System.Windows.Forms.Label();
            labelTree = new System.Windows.Forms.Label();
            this.ContentPanel.SuspendLayout();
            groupBox2.SuspendLayout();
            groupBox5.SuspendLayout();
            this._optionsGroup.SuspendLayout();
            this._tabPages.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.page1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.page2.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.panel5.SuspendLayout();
            this._typePanel.SuspendLayout();
            this._typeEdit.SuspendLayout();
            this._typeLookup.SuspendLayout();
            this._typeDateRange.SuspendLayout();
            this._typeDate.SuspendLayout();
            this._typeDropDown.SuspendLayout();
            this._typeCheckList.SuspendLayout();
            this._typeTreeList.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.page3.SuspendLayout();
            this._pagePanel.SuspendLayout();
            this.SuspendLayout();
			// 
			// ContentPanel
			// 
			this.ContentPanel.Controls.Add(this._pagePanel);
			this.ContentPanel.Controls.Add(this._header);
			resources.ApplyResources(this.ContentPanel, "ContentPanel");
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
			// labelEdit
			// 
			resources.ApplyResources(labelEdit, "labelEdit");
			labelEdit.BackColor = System.Drawing.Color.Transparent;
			labelEdit.ForeColor = System.Drawing.Color.MidnightBlue;
			labelEdit.Name = "labelEdit";
			labelEdit.Click += new System.EventHandler(this.ParameterTypeLabel_Click);
			// 
			// labelLookup
			// 
			resources.ApplyResources(labelLookup, "labelLookup");
			labelLookup.BackColor = System.Drawing.Color.Transparent;
			labelLookup.ForeColor = System.Drawing.Color.MidnightBlue;
			labelLookup.Name = "labelLookup";
			labelLookup.Click += new System.EventHandler(this.ParameterTypeLabel_Click);
			// 
			// labelDateRange
			// 
			resources.ApplyResources(labelDateRange, "labelDateRange");
			labelDateRange.BackColor = System.Drawing.Color.Transparent;
			labelDateRange.ForeColor = System.Drawing.Color.MidnightBlue;
			labelDateRange.Name = "labelDateRange";
			labelDateRange.Click += new System.EventHandler(this.ParameterTypeLabel_Click);
			// 
			// dateTimePicker7
			// 
			resources.ApplyResources(dateTimePicker7, "dateTimePicker7");
			dateTimePicker7.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			dateTimePicker7.Name = "dateTimePicker7";
			// 
			// labelDate
			// 
			resources.ApplyResources(labelDate, "labelDate");
			labelDate.BackColor = System.Drawing.Color.Transparent;
			labelDate.ForeColor = System.Drawing.Color.MidnightBlue;
			labelDate.Name = "labelDate";
			labelDate.Click += new System.EventHandler(this.ParameterTypeLabel_Click);
			// 
			// labelDropdown
			// 
			resources.ApplyResources(labelDropdown, "labelDropdown");
			labelDropdown.BackColor = System.Drawing.Color.Transparent;
			labelDropdown.ForeColor = System.Drawing.Color.MidnightBlue;
			labelDropdown.Name = "labelDropdown";
			labelDropdown.Click += new System.EventHandler(this.ParameterTypeLabel_Click);
			// 
			// labelCheckList
			// 
			resources.ApplyResources(labelCheckList, "labelCheckList");
			labelCheckList.BackColor = System.Drawing.Color.Transparent;
			labelCheckList.ForeColor = System.Drawing.Color.MidnightBlue;
			labelCheckList.Name = "labelCheckList";
			labelCheckList.Click += new System.EventHandler(this.ParameterTypeLabel_Click);
			// 
			// checkedListBox1
			// 
			resources.ApplyResources(checkedListBox1, "checkedListBox1");
			checkedListBox1.CheckOnClick = true;
			checkedListBox1.FormattingEnabled = true;
			checkedListBox1.Items.AddRange(new object[] {
            resources.GetString("checkedListBox1.Items"),
            resources.GetString("checkedListBox1.Items1"),
            resources.GetString("checkedListBox1.Items2"),
            resources.GetString("checkedListBox1.Items3")});
			checkedListBox1.Name = "checkedListBox1";
			// 
			// groupBox2
			// 
			resources.ApplyResources(groupBox2, "groupBox2");
			groupBox2.Controls.Add(label7);
			groupBox2.Controls.Add(this._filterLookup);
			groupBox2.Controls.Add(this._filterValue);
			groupBox2.Controls.Add(label6);
			groupBox2.Controls.Add(this._markAll);
			groupBox2.Controls.Add(this._defaultLookup);
			groupBox2.Controls.Add(this._defaultValue);
			groupBox2.Name = "groupBox2";
			groupBox2.TabStop = false;
			// 
			// label7
			// 
			resources.ApplyResources(label7, "label7");
			label7.Name = "label7";
			// 
			// _filterLookup
			// 
			resources.ApplyResources(this._filterLookup, "_filterLookup");
			this._filterLookup.Name = "_filterLookup";
			this._filterLookup.UseVisualStyleBackColor = true;
			this._filterLookup.Click += new System.EventHandler(this.FilterLookup_Click);
			// 
			// _filterValue
			// 
			resources.ApplyResources(this._filterValue, "_filterValue");
			this._filterValue.Name = "_filterValue";
			this.ToolTip.SetToolTip(this._filterValue, resources.GetString("_filterValue.ToolTip"));
			// 
			// label6
			// 
			resources.ApplyResources(label6, "label6");
			label6.Name = "label6";
			// 
			// _markAll
			// 
			resources.ApplyResources(this._markAll, "_markAll");
			this._markAll.Name = "_markAll";
			this._markAll.UseVisualStyleBackColor = true;
			// 
			// _defaultLookup
			// 
			resources.ApplyResources(this._defaultLookup, "_defaultLookup");
			this._defaultLookup.Name = "_defaultLookup";
			this._defaultLookup.UseVisualStyleBackColor = true;
			this._defaultLookup.Click += new System.EventHandler(this.DefaultLookup_Click);
			// 
			// _defaultValue
			// 
			resources.ApplyResources(this._defaultValue, "_defaultValue");
			this._defaultValue.Name = "_defaultValue";
			this.ToolTip.SetToolTip(this._defaultValue, resources.GetString("_defaultValue.ToolTip"));
			// 
			// groupBox5
			// 
			resources.ApplyResources(groupBox5, "groupBox5");
			groupBox5.Controls.Add(this._name);
			groupBox5.Controls.Add(this._prompt);
			groupBox5.Controls.Add(label1);
			groupBox5.Controls.Add(label2);
			groupBox5.Name = "groupBox5";
			groupBox5.TabStop = false;
			// 
			// _name
			// 
			resources.ApplyResources(this._name, "_name");
			this._name.Name = "_name";
			// 
			// _prompt
			// 
			resources.ApplyResources(this._prompt, "_prompt");
			this._prompt.Name = "_prompt";
			// 
			// label5
			// 
			resources.ApplyResources(label5, "label5");
			label5.Name = "label5";
			// 
			// labelTree
			// 
			resources.ApplyResources(labelTree, "labelTree");
			labelTree.BackColor = System.Drawing.Color.Transparent;
			labelTree.ForeColor = System.Drawing.Color.MidnightBlue;
			labelTree.Name = "labelTree";
			// 
			// _optionsGroup
			// 
			resources.ApplyResources(this._optionsGroup, "_optionsGroup");
			this._optionsGroup.Controls.Add(this._hidden);
			this._optionsGroup.Controls.Add(this._displayField);
			this._optionsGroup.Controls.Add(label5);
			this._optionsGroup.Controls.Add(this._displayFieldLookup);
			this._optionsGroup.Controls.Add(this._loop);
			this._optionsGroup.Controls.Add(this._allowMulti);
			this._optionsGroup.Controls.Add(this._allowEmpty);
			this._optionsGroup.Name = "_optionsGroup";
			this._optionsGroup.TabStop = false;
			// 
			// _hidden
			// 
			resources.ApplyResources(this._hidden, "_hidden");
			this._hidden.Name = "_hidden";
			this.ToolTip.SetToolTip(this._hidden, resources.GetString("_hidden.ToolTip"));
			this._hidden.UseVisualStyleBackColor = true;
			// 
			// _displayField
			// 
			resources.ApplyResources(this._displayField, "_displayField");
			this._displayField.Name = "_displayField";
			this._displayField.ReadOnly = true;
			this.ToolTip.SetToolTip(this._displayField, resources.GetString("_displayField.ToolTip"));
			this._displayField.KeyDown += new System.Windows.Forms.KeyEventHandler(this.DisplayField_KeyDown);
			// 
			// _displayFieldLookup
			// 
			resources.ApplyResources(this._displayFieldLookup, "_displayFieldLookup");
			this._displayFieldLookup.Name = "_displayFieldLookup";
			this._displayFieldLookup.UseVisualStyleBackColor = true;
			this._displayFieldLookup.Click += new System.EventHandler(this.DisplayFieldLookup_Click);
			// 
			// _loop
			// 
			resources.ApplyResources(this._loop, "_loop");
			this._loop.Name = "_loop";
			this.ToolTip.SetToolTip(this._loop, resources.GetString("_loop.ToolTip"));
			this._loop.UseVisualStyleBackColor = true;
			this._loop.Click += new System.EventHandler(this.Loop_Click);
			// 
			// _allowMulti
			// 
			resources.ApplyResources(this._allowMulti, "_allowMulti");
			this._allowMulti.Name = "_allowMulti";
			this.ToolTip.SetToolTip(this._allowMulti, resources.GetString("_allowMulti.ToolTip"));
			this._allowMulti.UseVisualStyleBackColor = true;
			// 
			// _allowEmpty
			// 
			resources.ApplyResources(this._allowEmpty, "_allowEmpty");
			this._allowEmpty.Name = "_allowEmpty";
			this.ToolTip.SetToolTip(this._allowEmpty, resources.GetString("_allowEmpty.ToolTip"));
			this._allowEmpty.UseVisualStyleBackColor = true;
			// 
			// _dropDown
			// 
			resources.ApplyResources(this._dropDown, "_dropDown");
			this._dropDown.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this._dropDown.FormattingEnabled = true;
			this._dropDown.Items.AddRange(new object[] {
            resources.GetString("_dropDown.Items"),
            resources.GetString("_dropDown.Items1"),
            resources.GetString("_dropDown.Items2"),
            resources.GetString("_dropDown.Items3")});
			this._dropDown.Name = "_dropDown";
			// 
			// _header
			// 
			resources.ApplyResources(this._header, "_header");
			this._header.Image = null;
			this._header.Name = "_header";
			this._header.TabStop = false;
			// 
			// _tabPages
			// 
			this._tabPages.Controls.Add(this.tabPage1);
			this._tabPages.Controls.Add(this.tabPage2);
			this._tabPages.Controls.Add(this.tabPage3);
			resources.ApplyResources(this._tabPages, "_tabPages");
			this._tabPages.Name = "_tabPages";
			this._tabPages.SelectedIndex = 0;
			// 
			// tabPage1
			// 
			this.tabPage1.Controls.Add(this.page1);
			resources.ApplyResources(this.tabPage1, "tabPage1");
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.UseVisualStyleBackColor = true;
			// 
			// page1
			// 
			this.page1.Controls.Add(this._caption);
			this.page1.Controls.Add(groupBox5);
			resources.ApplyResources(this.page1, "page1");
			this.page1.Name = "page1";
			// 
			// _caption
			// 
			resources.ApplyResources(this._caption, "_caption");
			this._caption.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(42)))), ((int)(((byte)(144)))));
			this._caption.Name = "_caption";
			// 
			// tabPage2
			// 
			this.tabPage2.Controls.Add(this.page2);
			resources.ApplyResources(this.tabPage2, "tabPage2");
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.UseVisualStyleBackColor = true;
			// 
			// page2
			// 
			this.page2.Controls.Add(this.label3);
			this.page2.Controls.Add(this.groupBox4);
			resources.ApplyResources(this.page2, "page2");
			this.page2.Name = "page2";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(42)))), ((int)(((byte)(144)))));
			this.label3.Name = "label3";
			// 
			// groupBox4
			// 
			resources.ApplyResources(this.groupBox4, "groupBox4");
			this.groupBox4.Controls.Add(this.panel5);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.TabStop = false;
			// 
			// panel5
			// 
			resources.ApplyResources(this.panel5, "panel5");
			this.panel5.Controls.Add(this._typePanel);
			this.panel5.Name = "panel5";
			// 
			// _typePanel
			// 
			this._typePanel.Controls.Add(this._typeEdit);
			this._typePanel.Controls.Add(this._typeLookup);
			this._typePanel.Controls.Add(this._typeDateRange);
			this._typePanel.Controls.Add(this._typeDate);
			this._typePanel.Controls.Add(this._typeDropDown);
			this._typePanel.Controls.Add(this._typeCheckList);
			this._typePanel.Controls.Add(this._typeTreeList);
			resources.ApplyResources(this._typePanel, "_typePanel");
			this._typePanel.Name = "_typePanel";
			// 
			// _typeEdit
			// 
			this._typeEdit.Controls.Add(this.textBox4);
			this._typeEdit.Controls.Add(labelEdit);
			resources.ApplyResources(this._typeEdit, "_typeEdit");
			this._typeEdit.Name = "_typeEdit";
			this._typeEdit.Tag = "Edit,DateTime";
			this._typeEdit.SelectedChanged += new System.EventHandler(this.ParameterType_SelectedChanged);
			// 
			// textBox4
			// 
			resources.ApplyResources(this.textBox4, "textBox4");
			this.textBox4.Name = "textBox4";
			// 
			// _typeLookup
			// 
			this._typeLookup.Controls.Add(this.button5);
			this._typeLookup.Controls.Add(this.textBox5);
			this._typeLookup.Controls.Add(labelLookup);
			resources.ApplyResources(this._typeLookup, "_typeLookup");
			this._typeLookup.Name = "_typeLookup";
			this._typeLookup.Tag = "LookupEdit";
			this._typeLookup.SelectedChanged += new System.EventHandler(this.ParameterType_SelectedChanged);
			// 
			// button5
			// 
			resources.ApplyResources(this.button5, "button5");
			this.button5.Name = "button5";
			this.button5.UseVisualStyleBackColor = true;
			// 
			// textBox5
			// 
			resources.ApplyResources(this.textBox5, "textBox5");
			this.textBox5.Name = "textBox5";
			// 
			// _typeDateRange
			// 
			this._typeDateRange.Controls.Add(this._endDate);
			this._typeDateRange.Controls.Add(this._startDate);
			this._typeDateRange.Controls.Add(this._dateRange);
			this._typeDateRange.Controls.Add(labelDateRange);
			resources.ApplyResources(this._typeDateRange, "_typeDateRange");
			this._typeDateRange.Name = "_typeDateRange";
			this._typeDateRange.Tag = "PeriodSelection,Number|Text";
			this._typeDateRange.SelectedChanged += new System.EventHandler(this.ParameterType_SelectedChanged);
			// 
			// _endDate
			// 
			resources.ApplyResources(this._endDate, "_endDate");
			this._endDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this._endDate.Name = "_endDate";
			// 
			// _startDate
			// 
			resources.ApplyResources(this._startDate, "_startDate");
			this._startDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this._startDate.Name = "_startDate";
			// 
			// _dateRange
			// 
			resources.ApplyResources(this._dateRange, "_dateRange");
			this._dateRange.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this._dateRange.Name = "_dateRange";
			// 
			// _typeDate
			// 
			this._typeDate.Controls.Add(dateTimePicker7);
			this._typeDate.Controls.Add(labelDate);
			resources.ApplyResources(this._typeDate, "_typeDate");
			this._typeDate.Name = "_typeDate";
			this._typeDate.Tag = "DatePicker,Number|Text";
			this._typeDate.SelectedChanged += new System.EventHandler(this.ParameterType_SelectedChanged);
			// 
			// _typeDropDown
			// 
			this._typeDropDown.Controls.Add(this._dropDown);
			this._typeDropDown.Controls.Add(labelDropdown);
			resources.ApplyResources(this._typeDropDown, "_typeDropDown");
			this._typeDropDown.Name = "_typeDropDown";
			this._typeDropDown.Tag = "DropDown";
			this._typeDropDown.SelectedChanged += new System.EventHandler(this.ParameterType_SelectedChanged);
			// 
			// _typeCheckList
			// 
			this._typeCheckList.Controls.Add(checkedListBox1);
			this._typeCheckList.Controls.Add(labelCheckList);
			resources.ApplyResources(this._typeCheckList, "_typeCheckList");
			this._typeCheckList.Name = "_typeCheckList";
			this._typeCheckList.Tag = "MultiList";
			this._typeCheckList.SelectedChanged += new System.EventHandler(this.ParameterType_SelectedChanged);
			// 
			// _typeTreeList
			// 
			this._typeTreeList.Controls.Add(this._treeView);
			this._typeTreeList.Controls.Add(labelTree);
			resources.ApplyResources(this._typeTreeList, "_typeTreeList");
			this._typeTreeList.Name = "_typeTreeList";
			this._typeTreeList.Tag = "Tree";
			this._typeTreeList.SelectedChanged += new System.EventHandler(this.ParameterType_SelectedChanged);
			// 
			// _treeView
			// 
			resources.ApplyResources(this._treeView, "_treeView");
			this._treeView.Name = "_treeView";
			this._treeView.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            ((System.Windows.Forms.TreeNode)(resources.GetObject("_treeView.Nodes"))),
            ((System.Windows.Forms.TreeNode)(resources.GetObject("_treeView.Nodes1")))});
			// 
			// tabPage3
			// 
			this.tabPage3.Controls.Add(this.page3);
			resources.ApplyResources(this.tabPage3, "tabPage3");
			this.tabPage3.Name = "tabPage3";
			this.tabPage3.UseVisualStyleBackColor = true;
			// 
			// page3
			// 
			this.page3.Controls.Add(this.label4);
			this.page3.Controls.Add(groupBox2);
			this.page3.Controls.Add(this._optionsGroup);
			resources.ApplyResources(this.page3, "page3");
			this.page3.Name = "page3";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(42)))), ((int)(((byte)(144)))));
			this.label4.Name = "label4";
			// 
			// _pagePanel
			// 
			this._pagePanel.Controls.Add(this._tabPages);
			resources.ApplyResources(this._pagePanel, "_pagePanel");
			this._pagePanel.Name = "_pagePanel";
			// 
			// ParameterWizard
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Cursor = System.Windows.Forms.Cursors.Default;
			this.Name = "ParameterWizard";
			this.ContentPanel.ResumeLayout(false);
			groupBox2.ResumeLayout(false);
			groupBox2.PerformLayout();
			groupBox5.ResumeLayout(false);
			groupBox5.PerformLayout();
			this._optionsGroup.ResumeLayout(false);
			this._optionsGroup.PerformLayout();
			this._tabPages.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.page1.ResumeLayout(false);
			this.tabPage2.ResumeLayout(false);
			this.page2.ResumeLayout(false);
			this.groupBox4.ResumeLayout(false);
			this.panel5.ResumeLayout(false);
			this._typePanel.ResumeLayout(false);
			this._typeEdit.ResumeLayout(false);
			this._typeEdit.PerformLayout();
			this._typeLookup.ResumeLayout(false);
			this._typeLookup.PerformLayout();
			this._typeDateRange.ResumeLayout(false);
			this._typeDateRange.PerformLayout();
			this._typeDate.ResumeLayout(false);
			this._typeDate.PerformLayout();
			this._typeDropDown.ResumeLayout(false);
			this._typeDropDown.PerformLayout();
			this._typeCheckList.ResumeLayout(false);
			this._typeCheckList.PerformLayout();
			this._typeTreeList.ResumeLayout(false);
			this._typeTreeList.PerformLayout();
			this.tabPage3.ResumeLayout(false);
			this.page3.ResumeLayout(false);
			this._pagePanel.ResumeLayout(false);
			this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// Container for the tool tip, released in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private ListHeader _header;
        /// <summary>
        /// Holds the page panels while they are not shown; its tab count is the page count.
        /// </summary>
        private System.Windows.Forms.TabControl _tabPages;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TextBox _prompt;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.Panel page1;
        private System.Windows.Forms.Panel page2;
        private System.Windows.Forms.Panel panel5;
        private System.Windows.Forms.TabPage tabPage3;
        private System.Windows.Forms.CheckBox _allowEmpty;
        private System.Windows.Forms.CheckBox _allowMulti;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.Panel page3;
        /// <summary>
        /// Hosts the tab control and whichever page panel SetCurrentPage has docked.
        /// </summary>
        private System.Windows.Forms.Panel _pagePanel;
        private System.Windows.Forms.Button _defaultLookup;
        private System.Windows.Forms.TextBox _defaultValue;
        /// <summary>
        /// Holds only GradientPanel type tiles; ShowPage and GetParameterPanel cast each child.
        /// </summary>
        private System.Windows.Forms.FlowLayoutPanel _typePanel;
        private GradientPanel _typeEdit;
        private System.Windows.Forms.TextBox textBox4;
        private GradientPanel _typeDateRange;
        private System.Windows.Forms.DateTimePicker _endDate;
        private System.Windows.Forms.DateTimePicker _startDate;
        private System.Windows.Forms.ComboBox _dateRange;
        private GradientPanel _typeLookup;
        private System.Windows.Forms.Button button5;
        private System.Windows.Forms.TextBox textBox5;
        private GradientPanel _typeDropDown;
        private GradientPanel _typeDate;
        private GradientPanel _typeCheckList;
        private System.Windows.Forms.ComboBox _dropDown;
        private System.Windows.Forms.CheckBox _markAll;
        private System.Windows.Forms.GroupBox _optionsGroup;
        private System.Windows.Forms.TextBox _name;
        private System.Windows.Forms.Label _caption;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        /// <summary>
        /// Its Click handler recomputes the loop attribute and the dependent options.
        /// </summary>
        private System.Windows.Forms.CheckBox _loop;
        private System.Windows.Forms.ToolTip ToolTip;
        /// <summary>
        /// Shows the loop attribute's name; FinishWizard never reads this text back.
        /// </summary>
        private System.Windows.Forms.TextBox _displayField;
        private System.Windows.Forms.Button _displayFieldLookup;
        private System.Windows.Forms.CheckBox _hidden;
        private System.Windows.Forms.Button _filterLookup;
        private System.Windows.Forms.TextBox _filterValue;
        /// <summary>
        /// UseTree compares against this panel's identity.
        /// </summary>
        private GradientPanel _typeTreeList;
        private System.Windows.Forms.TreeView _treeView;
    }
}
