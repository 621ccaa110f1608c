/*
 * Edits a single filter condition held in an ExpressionInfo by binding two combo boxes and a text
 * editor to its LogicalOperator, Operator and Condition properties, and mirroring its Parenthesis
 * flags in two toggle buttons. The Load handler fills the lists, adds the bindings, pushes the
 * model into the controls and only then attaches change handlers. The owner calls UpdateUI(bool)
 * to choose the logical-operator set and re-read the model. Typing, list changes, bracket toggles
 * and dropped parameter nodes write into the ExpressionInfo and call OnFilterChanged, and the
 * delete button calls OnDeleteClicked.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Drawing2D;

using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinEditors;

using WelraTro.Toolkit;
using WelraTro.Toolkit.Forms;
using WelraTro.Reporting;
using WelraTro.Reporting.Rql;
using WelraTro.Framework;

namespace WelraTro.Controls.Report
{
    /// <summary>
    /// Edits one condition: the logical operator joining it to the previous one, bracket toggles,
    /// the comparison and the value.
    /// </summary>
    public class FilterExpressionControl : ExpressionControl
    {
        /// <summary>
        /// Null until the first UpdateUI(bool). It remembers which logical-operator set is loaded,
        /// so the list is rebuilt only when isFirst flips.
        /// </summary>
        private bool? _logOpSimpleType;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ComboBox OperatorDropDown;
        private System.Windows.Forms.ComboBox LogicalOperatorDropDown;
        private Infragistics.Win.Misc.UltraLabel Label;
        private Infragistics.Win.Misc.UltraButton StartParenthesisButton;
        private Infragistics.Win.Misc.UltraButton EndParenthesisButton;
        private System.Windows.Forms.ToolTip ToolTip;
        /// <summary>
        /// Editor for the Condition text; its single data binding, added on Load, is read and
        /// written elsewhere through DataBindings[0].
        /// </summary>
        public Infragistics.Win.UltraWinEditors.UltraTextEditor Filter;
        public Infragistics.Win.Misc.UltraButton DeleteButton;
        
        public FilterExpressionControl(ExpressionInfo info, string label) : base(info)
        {
            this.InitializeComponent();

            // Index 0 exists because InitializeComponent adds exactly one right-side editor
            // button, so this must run after InitializeComponent.
            Filter.ButtonsRight[0].Appearance.Image = WelraTro.Framework.Resources.Img_view_16;
            this.DeleteButton.Appearance.Image = WelraTro.Framework.Resources.Img_cross_16;
            this.Label.Text = label;

            // For a label "Price" and UniqueName "p1", the tooltip reads "Price (p1)", and it is
            // set on both the control and its label.
            var text = label + " (" + info.UniqueName + ")";
            this.ToolTip.SetToolTip(this, text);
            this.ToolTip.SetToolTip(this.Label, text);

            // The click is handed to the base class's OnDeleteClicked; this control does not
            // remove itself.
            this.DeleteButton.Click += ((s, e) => OnDeleteClicked());
        }

        /// <summary>
        /// When isFirst is true only And and Or are offered, otherwise AndNot and OrNot as well;
        /// the private UpdateUI then refreshes the rest of the row.
        /// </summary>
        public override void UpdateUI(bool isFirst)
        {
            // Rebuilds on the first call (no value yet) or when isFirst differs from the set
            // already loaded; repeated calls with the same value skip the rebuild.
            if (!(_logOpSimpleType.HasValue && _logOpSimpleType == isFirst))
            {
                this.PopulateLogicalOperators(isFirst);
                _logOpSimpleType = isFirst;
            }

            UpdateUI();
        }

        /// <summary>
        /// Pushes the model's bracket flags and condition text into the controls; it does not touch
        /// the two drop-downs, which rely on their bindings.
        /// </summary>
        private void UpdateUI()
        {
            // With no ExpressionInfo nothing is updated, so buttons and editor keep their current
            // state.
            if (this.ExpressionInfo == null)
                return;

            // A button's Tag is its toggle state: Type.Missing means on and null means off.
            // UpdateParenthesis tests only for non-null.
            if (this.ExpressionInfo.Parenthesis.HasFlag(RqlParenthesis.Left))
                this.StartParenthesisButton.Tag = Type.Missing;
            else
                this.StartParenthesisButton.Tag = null;

            if (this.ExpressionInfo.Parenthesis.HasFlag(RqlParenthesis.Right))
                this.EndParenthesisButton.Tag = Type.Missing;
            else
                this.EndParenthesisButton.Tag = null;

            // Button text follows the Tag just set, so "(" or ")" appears only for flags present
            // in the model.
            this.UpdateParenthesisButton(this.StartParenthesisButton);
            this.UpdateParenthesisButton(this.EndParenthesisButton);

            // The binding is added on Load. Before that there is nothing to read.
            if (Filter.DataBindings.Count > 0)
                Filter.DataBindings[0].ReadValue();

            this.Filter.Refresh();
        }

        private void FilterExpressionControl_Load(object sender, EventArgs e)
        {
            // Display and value members are set before PopulateOperators assigns DataSource, so
            // items show Name and bind Value.
            this.LogicalOperatorDropDown.DisplayMember = this.OperatorDropDown.DisplayMember = "Name"; //no (translatable) constant field
            // Both lists share the same member names because both are filled with NameValueItem
            // arrays from Localizer.LocalizeEnum.
            this.LogicalOperatorDropDown.ValueMember = this.OperatorDropDown.ValueMember = "Value";

            this.PopulateOperators();

            // Bindings are added after the operator list is filled, so SelectedValue maps onto
            // existing items.
            this.LogicalOperatorDropDown.DataBindings.Add(new Binding("SelectedValue", this.ExpressionInfo, "LogicalOperator", false, DataSourceUpdateMode.OnPropertyChanged));
            this.OperatorDropDown.DataBindings.Add(new Binding("SelectedValue", this.ExpressionInfo, "Operator", false, DataSourceUpdateMode.OnPropertyChanged));
            // This must stay the editor's first and only binding, as UpdateUI, DragDrop and the
            // TextChanged handler all address DataBindings[0].
            this.Filter.DataBindings.Add(new Binding("Text", this.ExpressionInfo, "Condition", false, DataSourceUpdateMode.OnPropertyChanged));

            // Brings the bracket buttons and editor text in line with the freshly bound model.
            this.UpdateUI();

            // Handlers are attached after the initial binding and UpdateUI, so loading the row
            // raises no FilterChanged.
            this.LogicalOperatorDropDown.SelectedIndexChanged += ((a, s) => OnFilterChanged());
            this.OperatorDropDown.SelectedIndexChanged += ((a, s) => OnFilterChanged());
            this.Filter.TextChanged += ((a, s) =>
                {
                    // Condition is written before FilterChanged fires, so handlers see the new
                    // text.
                    Filter.DataBindings[0].WriteValue();
                    OnFilterChanged();
                });
        }

        /// <summary>
        /// Paired with AllowDrop, set in InitializeComponent; without the Copy effect DragDrop is
        /// never raised.
        /// </summary>
        private void FilterExpressionControl_DragOver(object sender, DragEventArgs e)
        {
            // Only dragged parameter nodes are accepted. Other data leaves the effect at None.
            if (e.Data.GetDataPresent("ParameterNode"))
                e.Effect = DragDropEffects.Copy;
        }

        private void FilterExpressionControl_DragDrop(object sender, DragEventArgs e)
        {
            UIHelper.FailSafeMethod(() =>
            {
                string insertString = null;
                if (e.Data.GetDataPresent("ParameterNode"))
                    insertString = ExpressionTokens.GetParameterToken(((ParameterNode)e.Data.GetData("ParameterNode")).Name, false);

                // Data without a parameter node leaves insertString null, so the drop changes
                // nothing.
                if (insertString != null)
                {
                    // The drop replaces the whole condition with the parameter token. Condition is
                    // set on the object directly, so the editor must re-read it.
                    this.ExpressionInfo.Condition = insertString;
                    Filter.DataBindings[0].ReadValue();
                }
            });
        }

        private void ParenthesisButton_Click(object sender, EventArgs e)
        {
            // Both bracket buttons share this handler, so the sender tells which one was clicked.
            UltraButton button = (UltraButton)sender;
            // Toggles the bracket between on and off.
            button.Tag = button.Tag != null ? null : Type.Missing;
            UpdateParenthesisButton(button);

            // The model is rebuilt from both buttons after the toggle, so the other button's state
            // is kept.
            UpdateParenthesis();

            OnFilterChanged();
        }

        /// <summary>
        /// Hooked to the editor's KeyPress in InitializeComponent; other keys pass through
        /// untouched.
        /// </summary>
        private void Filter_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Enter moves focus forward to the next control with TabStop set, and the key is
            // consumed.
            if (e.KeyChar == '\r') //avoid beep on InterpretKeys
            {
                Control c = (Control)sender;

                // GetNextControl walks the tab order forward inside this control, skipping
                // children whose TabStop is false until one that can take focus is reached.
                do
                {
                    c = this.GetNextControl(c, true);
                    if (c != null && c.TabStop)
                        c.Focus();
                } while (!c.TabStop);

                e.Handled = true;
            }
        }

        private void PopulateLogicalOperators(bool simple)
        {
            NameValueItem[] items;

            if (simple)
                items = Localizer.LocalizeEnum(new Enum[] { RqlLogicalOperator.And, RqlLogicalOperator.Or });
            else
                items = Localizer.LocalizeEnum(new Enum[] { RqlLogicalOperator.And, RqlLogicalOperator.Or, RqlLogicalOperator.AndNot, RqlLogicalOperator.OrNot });

            // The current operator is captured before DataSource is replaced. The swap changes the
            // selection, and the binding would write that change back.
            RqlLogicalOperator selection = this.ExpressionInfo.LogicalOperator;
            this.LogicalOperatorDropDown.DataSource = items;
            // If the operator is not in this set, the code tries it masked with Or. If that also
            // fails, the first item is used.
            var index = NameValueItem<object>.IndexOf(items, selection);
            if (index == -1)
                index = NameValueItem<object>.IndexOf(items, selection & RqlLogicalOperator.Or);
            // Index 0 is And, the first item in both sets.
            this.LogicalOperatorDropDown.SelectedIndex = index == -1 ? 0 : index;
        }

        private void PopulateOperators()
        {
            // Eleven comparison operators, listed in display order; unlike the logical list this
            // one is built once, on Load.
            NameValueItem[] items = Localizer.LocalizeEnum(new Enum[] { RqlOperator.Equal, RqlOperator.NotEqual, RqlOperator.LessThan, RqlOperator.GreaterThan, RqlOperator.LessThanOrEqual, RqlOperator.GreaterThanOrEqual, RqlOperator.BeginsWith, RqlOperator.NotBeginsWith, RqlOperator.Contains, RqlOperator.NotContains, RqlOperator.In });
            this.OperatorDropDown.DataSource = items;
        }

        private void UpdateParenthesis()
        {
            // Flags are rebuilt from both buttons, so both off gives None.
            var parenthesis = RqlParenthesis.None;

            // A non-null Tag marks a button as on, matching the convention UpdateUI uses when it
            // sets the tags.
            if (this.StartParenthesisButton.Tag != null)
                parenthesis |= RqlParenthesis.Left;
            if (this.EndParenthesisButton.Tag != null)
                parenthesis |= RqlParenthesis.Right;

            // Only the model is written here; the caller then calls OnFilterChanged.
            this.ExpressionInfo.Parenthesis = parenthesis;
        }

        private void UpdateParenthesisButton(UltraButton but)
        {
            bool p = but.Tag != null;
            // An active button shows its bracket, and an inactive one shows nothing.
            but.Text = p ? but == this.StartParenthesisButton ? "(" : ")" : string.Empty; 
        }

        protected override void Dispose(bool disposing)
        {
            // components owns the ToolTip, so disposing it releases the tooltips set on every
            // child.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the child controls, applies localized layout and text from the resources, gives
        /// the Filter editor one right-side button and wires the Load, KeyPress, bracket-click and
        /// drag handlers used above.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FilterExpressionControl));
            Infragistics.Win.UltraWinEditors.EditorButton editorButton1 = new Infragistics.Win.UltraWinEditors.EditorButton();
            Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
            this.StartParenthesisButton = new Infragistics.Win.Misc.UltraButton();
            this.OperatorDropDown = new System.Windows.Forms.ComboBox();
            this.LogicalOperatorDropDown = new System.Windows.Forms.ComboBox();
            this.EndParenthesisButton = new Infragistics.Win.Misc.UltraButton();
            this.Filter = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this.DeleteButton = new Infragistics.Win.Misc.UltraButton();
            this.ToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.Label = new Infragistics.Win.Misc.UltraLabel();
            ((System.ComponentModel.ISupportInitialize)(this.Filter)).BeginInit();
            this.SuspendLayout();
            // 
            // StartParenthesisButton
            // 
            resources.ApplyResources(this.StartParenthesisButton, "StartParenthesisButton");
            this.StartParenthesisButton.Name = "StartParenthesisButton";
            this.StartParenthesisButton.ShowOutline = false;
            this.ToolTip.SetToolTip(this.StartParenthesisButton, resources.GetString("StartParenthesisButton.ToolTip"));
            this.StartParenthesisButton.Click += new System.EventHandler(this.ParenthesisButton_Click);
            // 
            // OperatorDropDown
            // 
            this.OperatorDropDown.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.OperatorDropDown.FormattingEnabled = true;
            resources.ApplyResources(this.OperatorDropDown, "OperatorDropDown");
            this.OperatorDropDown.Name = "OperatorDropDown";
            // 
            // LogicalOperatorDropDown
            // 
            this.LogicalOperatorDropDown.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.LogicalOperatorDropDown.FormattingEnabled = true;
            resources.ApplyResources(this.LogicalOperatorDropDown, "LogicalOperatorDropDown");
            this.LogicalOperatorDropDown.Name = "LogicalOperatorDropDown";
            // 
            // EndParenthesisButton
            // 
            resources.ApplyResources(this.EndParenthesisButton, "EndParenthesisButton");
            this.EndParenthesisButton.Name = "EndParenthesisButton";
            this.EndParenthesisButton.ShowOutline = false;
            this.ToolTip.SetToolTip(this.EndParenthesisButton, resources.GetString("EndParenthesisButton.ToolTip"));
            this.EndParenthesisButton.Click += new System.EventHandler(this.ParenthesisButton_Click);
            // 
            // Filter
            // 
            resources.ApplyResources(this.Filter, "Filter");
            appearance5.ImageHAlign = Infragistics.Win.HAlign.Center;
            resources.ApplyResources(appearance5.FontData, "appearance5.FontData");
            resources.ApplyResources(appearance5, "appearance5");
            appearance5.ForceApplyResources = "FontData|";
            editorButton1.Appearance = appearance5;
            this.Filter.ButtonsRight.Add(editorButton1);
            this.Filter.Name = "Filter";
            this.Filter.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Filter_KeyPress);
            // 
            // DeleteButton
            // 
            resources.ApplyResources(this.DeleteButton, "DeleteButton");
            appearance1.ImageHAlign = Infragistics.Win.HAlign.Center;
            resources.ApplyResources(appearance1.FontData, "appearance1.FontData");
            resources.ApplyResources(appearance1, "appearance1");
            appearance1.ForceApplyResources = "FontData|";
            this.DeleteButton.Appearance = appearance1;
            this.DeleteButton.Name = "DeleteButton";
            this.DeleteButton.ShowFocusRect = false;
            this.DeleteButton.ShowOutline = false;
            this.ToolTip.SetToolTip(this.DeleteButton, resources.GetString("DeleteButton.ToolTip"));
            // 
            // Label
            // 
            appearance3.TextTrimming = Infragistics.Win.TextTrimming.EllipsisCharacter;
            resources.ApplyResources(appearance3, "appearance3");
            resources.ApplyResources(appearance3.FontData, "appearance3.FontData");
            appearance3.ForceApplyResources = "FontData|";
            this.Label.Appearance = appearance3;
            resources.ApplyResources(this.Label, "Label");
            this.Label.Name = "Label";
            this.Label.WrapText = false;
            // 
            // FilterExpressionControl
            // 
            this.AllowDrop = true;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.Label);
            this.Controls.Add(this.DeleteButton);
            this.Controls.Add(this.EndParenthesisButton);
            this.Controls.Add(this.Filter);
            this.Controls.Add(this.StartParenthesisButton);
            this.Controls.Add(this.LogicalOperatorDropDown);
            this.Controls.Add(this.OperatorDropDown);
            this.DoubleBuffered = true;
            this.Name = "FilterExpressionControl";
            this.Load += new System.EventHandler(this.FilterExpressionControl_Load);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.FilterExpressionControl_DragDrop);
            this.DragOver += new System.Windows.Forms.DragEventHandler(this.FilterExpressionControl_DragOver);
            ((System.ComponentModel.ISupportInitialize)(this.Filter)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
