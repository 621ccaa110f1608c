/*
 * A drop pane that holds at most one measure, which is kept in sync with the DefaultMeasure of the
 * current DefinitionItem. Drag only accepts "ModuleInfo" data that is a measure. Drop replaces any
 * shown control and writes the measure's unique name into the item, while Delete clears it.
 * Populate rebuilds the control from the stored name by routing through Drop. Drop and Delete
 * dereference _item, so RefreshList must have been given an item first.
 */
using WelraTro.Reporting;
using WelraTro.Reporting.Report.Definition;
using WelraTro.Reporting.Rql;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Resources = WelraTro.Framework.Resources;

namespace WelraTro.ReportDesigner.Forms
{
    public class ColumnsPane : DropPane
    {
        private DefinitionItem _item;

        public ColumnsPane()
            : base(null)
        {
            InitializeComponent();
        }

        internal void RefreshList(DefinitionItem item)
        {
            _item = item;
            RefreshList();
        }

        protected override void Populate()
        {
            if (_item == null || String.IsNullOrEmpty(_item.DefaultMeasure))
                return;

            // If the stored name no longer resolves, the pane stays empty and DefaultMeasure is
            // left unchanged.
            ModuleInfo measure = Env.GetMeta().GetModuleInfo(_item.DefaultMeasure);
            if (measure != null)
                Drop(measure);
        }

        protected override void Drag(ModuleInfo info, DragEventArgs e)
        {
            // Short-circuit evaluation means IsMeasure is only checked once the "ModuleInfo"
            // format is present.
            e.Effect = e.Data.GetDataPresent("ModuleInfo") && info.IsMeasure ? DragDropEffects.Copy : DragDropEffects.None;
        }

        protected override void Drop(ModuleInfo info)
        {
            // Removing the existing control first keeps the pane at a single measure.
            if (_contentPanel.Controls.Count != 0)
                RemoveControls();
            FunctionFilterControl ctl = new FunctionFilterControl(info.Name)
            {
                Icon = { Image = Resources.currency_dollar },
                Label = info.GetDisplayName(),
                ToolTip = info.UniqueName
            };
            _item.DefaultMeasure = info.UniqueName;
            AddControl(ctl);
        }

        /// <summary>
        /// Leaves the item with no default measure, so a later Populate adds nothing.
        /// </summary>
        protected override bool Delete(FilterControl ctl)
        {
            _item.DefaultMeasure = null;
            return true;
        }

        #region Component Designer generated code

        private IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var appearance1 = new Infragistics.Win.Appearance();
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(ColumnsPane));
            ((System.ComponentModel.ISupportInitialize)(this._ultraGroup)).BeginInit();
            this.SuspendLayout();
            // 
            // _ultraGroup
            // 
            this._ultraGroup.BorderStyle = Infragistics.Win.Misc.GroupBoxBorderStyle.Island;
            resources.ApplyResources(appearance1.FontData, "appearance1.FontData");
            appearance1.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            resources.ApplyResources(appearance1, "appearance1");
            appearance1.ForceApplyResources = "FontData|";
            this._ultraGroup.HeaderAppearance = appearance1;
            this._ultraGroup.HeaderBorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            resources.ApplyResources(this._ultraGroup, "_ultraGroup");
            this._ultraGroup.ViewStyle = Infragistics.Win.Misc.GroupBoxViewStyle.Standard;
            // 
            // ColumnsPane
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "ColumnsPane";
            ((System.ComponentModel.ISupportInitialize)(this._ultraGroup)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
