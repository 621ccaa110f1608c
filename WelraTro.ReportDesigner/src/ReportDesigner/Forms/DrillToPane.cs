/*
 * Drop pane listing the drill-tos attached to one report definition item, held in _item.
 * RefreshList(item) stores the item and rebuilds the rows through Populate. Dragging a drill-to
 * node in, or creating one with the builder dialog, adds both a row and a DrillToItem, and
 * deleting removes the item's entry by name. The Default check box mirrors the item's Drilldown
 * flag.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.Misc;
using WelraTro.Reporting;
using WelraTro.Reporting.Report.Definition;
using WelraTro.Toolkit;
using WelraTro.Toolkit.Forms;
using Resources = WelraTro.Framework.Resources;

namespace WelraTro.ReportDesigner.Forms
{
    public class DrillToPane : DropPane
    {
        public DrillToPane() : base(null)
        {
            InitializeComponent();
            _create.Appearance.Image = Resources.Img_add_16;
            Controls.Remove(_toolPanel);
            _ultraGroup.Controls.Add(_toolPanel);
            _ultraGroup.Dock = DockStyle.Fill;
            _default.Checked = true;
        }

        #region Public Methods

        internal void RefreshList(DefinitionItem item)
        {
            _item = item;
            if (item != null)
            {
                _default.Checked = item.Drilldown;
                // The Default box is shown only when HasMeasures finds a measure column; a null
                // item leaves the box as it was, and Populate then adds no rows.
                _default.Visible = HasMeasures(item);
            }
            RefreshList();
        }

        #endregion

        #region Abstract Method Overrides

        protected override void Populate()
        {
            if (_item == null)
                return;

            // iterate over the drillTos in the definition and check to see if they are in the meta definition
            foreach (var d in _item.DrillTos)
            {
                // Each drill-to is looked up by name in the current metadata. One that no longer
                // exists is still listed, labelled invalid and with its edit button disabled,
                // while its delete button stays usable.
                var metaDef = (DrillToDefinitionNode) Env.GetMeta().DrillToDefinitions.Find(d.Name);

                if (metaDef != null)
                    AddControl(metaDef.Name, metaDef.GetDisplayName());
                else
                    AddControl(d.Name, "<invalid: " + d.Name + ">").EditButton.Enabled = false;
            }
        }

        protected override void Drag(ModuleInfo info, DragEventArgs e)
        {
            // Drops are refused unless the data carries a DrillToDefinitionNode whose name has no
            // row yet, so the same drill-to cannot be added twice.
            e.Effect = DragDropEffects.None;
            if (!e.Data.GetDataPresent("DrillToDefinitionNode"))
                return;
            
            var node = (DrillToDefinitionNode) e.Data.GetData("DrillToDefinitionNode");
            if (!_contentPanel.Controls.ContainsKey(node.Name))
                e.Effect = DragDropEffects.Copy;
        }

        /// <summary>
        /// Needs a non-null _item; it adds the visible row and the definition entry together so the
        /// two stay aligned.
        /// </summary>
        protected override void Drop(DrillToDefinitionNode node)
        {
            AddControl(node.Name, node.GetDisplayName());
            _item.DrillTos.Add(new DrillToItem(node.Name));
        }

        protected override bool Edit(ModuleInfo info, FilterControl ctl)
        {
            var name = ctl.Name;
            var result = EditDrillTo(ref name);
            if (result)
                RefreshList();
            return result;
        }

        protected override bool Delete(FilterControl ctl)
        {
            _item.DrillTos.Remove(ctl.Name);
            return true;
        }

        #endregion

        #region Private Body

        private DefinitionItem _item;

        /// <summary>
        /// A null name makes EditDrillTo open the builder for a new drill-to; on OK the returned
        /// name becomes a node that is dropped like a dragged one.
        /// </summary>
        private void CreateClick(object sender, EventArgs e)
        {
            DesignerAddIn.FailSafeMethod(() =>
                                             {
                                                 string drillToName = null;
                                                 // Kept across the dialog: under Mono closing it
                                                 // re-enables the layout pane, whose refresh clears
                                                 // _item.
                                                 var item = _item;
                                                 if (EditDrillTo(ref drillToName))
                                                 {
                                                     _item = item;
                                                     Drop(new DrillToDefinitionNode(drillToName));
                                                 }
                                             });
        }

        private void DefaultClick(object sender, EventArgs e)
        {
            if (_item != null)
                _item.Drilldown = _default.Checked;
        }

        #endregion

        #region Private Helper Methods

        private DrillToFilterControl AddControl(string name, string label)
        {
            var ctl = new DrillToFilterControl(name) {Label = label, ToolTip = name};
            AddControl(ctl);
            return ctl;
        }

        /// <summary>
        /// The name goes in as the existing drill-to name, or null for a new one, and comes out as
        /// the saved name on OK or null on cancel. For example, editing A and renaming it to B
        /// calls ModifyDrillTo(A, definition named B) and returns B.
        /// </summary>
        private bool EditDrillTo(ref string name)
        {
            var context = Env.CreateDrillToContext(name);
            var dialog = new WelraTro.Controls.Report.DrillToBuilderDialog(context);
            // Parameter edits made inside the builder are passed to the environment as they happen
            // and are not undone here if the dialog is then cancelled.
            dialog.ParametersChanged += DrillToDialog_ParametersChanged;
            if (dialog.ShowDialog(DesignerAddIn.ExcelWindow) == DialogResult.OK)
            {
                var drillto = new DrillToDefinition(context.Name, context.Fields, context.FilterGroups) {ModuleHint = context.ModuleHint};
                Env.ModifyDrillTo(name, drillto);
                Env.RefreshDrillTos();
                name = drillto.Name;
                return true;
            }
            name = null;
            return false;
        }

        private void DrillToDialog_ParametersChanged(object sender, WelraTro.Controls.Report.ParametersChangedEventArgs e)
        {
            Env.UpdateParameters(e.Parameters);
            Env.RefreshParameters();
        }

        /// <summary>
        /// The first column whose UniqueName resolves to a module decides the result, and columns
        /// that do not resolve are skipped. For columns [unknown, measure, dimension] the result is
        /// true; if no column resolves, it is false.
        /// </summary>
        private bool HasMeasures(DefinitionItem item)
        {
            var meta = Env.GetMeta();
            foreach (var field in item.SelectionElement.Columns)
            {
                var mod = meta.GetModuleInfo(field.UniqueName);
                if (mod != null)
                    return mod.IsMeasure;
            }
            return false;
        }
        #endregion

        #region Component Designer generated code

        private System.ComponentModel.IContainer components;
        private Panel _toolPanel;
        private UltraButton _create;
        private CheckBox _default;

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
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(DrillToPane));
            var appearance1 = new Infragistics.Win.Appearance();
            _toolPanel = new Panel();
            _default = new CheckBox();
            _create = new UltraButton();
            ((System.ComponentModel.ISupportInitialize) (_ultraGroup)).BeginInit();
            _toolPanel.SuspendLayout();
            SuspendLayout();
            // 
            // _ultraGroup
            // 
            _ultraGroup.BorderStyle = GroupBoxBorderStyle.RectangularSolid;
            resources.ApplyResources(_ultraGroup, "_ultraGroup");
            resources.ApplyResources(appearance1.FontData, "appearance1.FontData");
            appearance1.ForeColor = SystemColors.ControlDarkDark;
            resources.ApplyResources(appearance1, "appearance1");
            appearance1.ForceApplyResources = "FontData|";
            _ultraGroup.HeaderAppearance = appearance1;
            _ultraGroup.HeaderBorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            _ultraGroup.HeaderPosition = GroupBoxHeaderPosition.TopInsideBorder;
            _ultraGroup.ViewStyle = GroupBoxViewStyle.Default;
            // 
            // _toolPanel
            // 
            _toolPanel.Controls.Add(_default);
            _toolPanel.Controls.Add(_create);
            resources.ApplyResources(_toolPanel, "_toolPanel");
            _toolPanel.Name = "_toolPanel";
            // 
            // _default
            // 
            resources.ApplyResources(_default, "_default");
            _default.Name = "_default";
            _default.UseVisualStyleBackColor = true;
            _default.Click += DefaultClick;
            // 
            // _create
            // 
            resources.ApplyResources(_create, "_create");
            _create.ButtonStyle = Infragistics.Win.UIElementButtonStyle.VisualStudio2005Button;
            _create.Name = "_create";
            _create.ShowFocusRect = false;
            _create.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            _create.Click += CreateClick;
            // 
            // DrillToPane
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(_toolPanel);
            Name = "DrillToPane";
            Controls.SetChildIndex(_toolPanel, 0);
            Controls.SetChildIndex(_ultraGroup, 0);
            ((System.ComponentModel.ISupportInitialize) (_ultraGroup)).EndInit();
            _toolPanel.ResumeLayout(false);
            _toolPanel.PerformLayout();
            ResumeLayout(false);
        }

        #endregion
    }
}
