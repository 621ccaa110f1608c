/*
 * Shows at most one function filter in a drop pane. Dropping a function node, or repopulating from
 * the current Function, replaces any shown control with one FunctionFilterControl, stores a new
 * FunctionItem built from the node's name and raises FunctionChanged with it. Deleting the control
 * clears Function and raises FunctionChanged with null. Drags are accepted as copies only when
 * they carry "FunctionNode" data.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using WelraTro.Toolkit;
using Infragistics.Win;
using WelraTro.Reporting;
using WelraTro.ReportDesigner.Shared;
using WelraTro.Reporting.Report.Definition;

namespace WelraTro.ReportDesigner.Forms
{
    public partial class SpecialsPane : DropPane
    {
        #region Constructor

        public SpecialsPane() : base(default(int?))
        {
            InitializeComponent();
        }

        #endregion

        #region Properties

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public FunctionItem Function { get; protected set; }

        #endregion

        #region Public Methods

        internal void RefreshList(FunctionItem item)
        {
            // Populate reads this value and does nothing when it is null.
            Function = item;
            RefreshList();
        }

        #endregion

        #region Protected Methods

        protected override void Populate()
        {
            if (Function == null)
                return;

            // When the name is not found in the metadata, a placeholder node is built so the
            // stored function is still shown rather than lost.
            FunctionNode node = (FunctionNode)Env.GetMeta().Functions.Find(Function.Name);

            if (node == null)
                node = new FunctionNode("<invalid>", Function.Name, null, null);

            Drop(node);
        }

        protected override void Drag(ModuleInfo info, DragEventArgs e)
        {
            e.Effect = e.Data.GetDataPresent("FunctionNode") ? DragDropEffects.Copy : DragDropEffects.None;
        }

        protected override void Drop(FunctionNode node)
        {
            // Clearing first keeps the pane to a single filter.
            if (_contentPanel.Controls.Count > 0)
                RemoveControls();

            FunctionFilterControl ctl = new FunctionFilterControl(node.Name)
            {
                Label = node.DisplayName,
                ToolTip = node.Name
            };

            // Populate also ends up here, so Function is rebuilt from the node's name each time.
            Function = new FunctionItem(node.Name);
            OnFunctionChanged(Function);

            AddControl(ctl);
        }

        protected override bool Delete(FilterControl ctl)
        {
            Function = null;
            OnFunctionChanged(null);

            return true;
        }

        #endregion

        #region Events

        public event EventHandler<FunctionChangedEventArgs> FunctionChanged;
        private void OnFunctionChanged(FunctionItem function)
        {
            FunctionChanged?.Invoke(this, new FunctionChangedEventArgs(function));
        }

        #endregion
    }

    public class FunctionChangedEventArgs : EventArgs
    {
        #region Properties

        public FunctionItem Function { get; }

        #endregion

        #region Constructor

        public FunctionChangedEventArgs(FunctionItem function)
        {
            Function = function;
        }

        #endregion
    }
}
