/*
 * Hosts one ParameterControl per report parameter in a table layout and relays their events to its
 * owner. CreateParameters clears the old controls, builds a control for each Parameter through
 * CreateControl, then pushes the initial values with SetValues. Later calls read values back by
 * control name through GetValues, GetValue and ValidateParameters; each control is named after its
 * parameter, and that is how values are matched to controls. m_fRefreshing is shared by the
 * bulk-update methods and pc_Changed, so value changes made by code are not reported through
 * ValuesChanged. Lookup requests and button clicks are forwarded through their own events, and
 * exceptions from handlers are logged and shown rather than passed on.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win;
using WelraTro.Toolkit;
using WelraTro.Toolkit.Forms;
using WelraTro.Reporting;
using WelraTro.Reporting.Report.Definition;

namespace WelraTro.Controls.Report
{
    public partial class ParameterContainer : UserControl
    {
        /// <summary>
        /// True during CreateParameters and SetValues; pc_Changed drops change notifications while
        /// it is set.
        /// </summary>
        private bool m_fRefreshing;
        /// <summary>
        /// Copied into each new control's Collapsible in CreateControl, so changing it affects only
        /// controls created afterwards.
        /// </summary>
        private bool m_collapsibleDefault = true;

        public event ParameterChangedEventHandler ValuesChanged;
        public event ParameterLookupEventHandler Lookup;
        public event ButtonClickedEventHandler ButtonClicked;

        public ParameterContainer()
        {
            InitializeComponent();
            //remove initial dummy row
            tablePanel.RowCount = 0;
            // Row styles are cleared along with the count, so the table starts with no rows at
            // all.
            tablePanel.RowStyles.Clear();
        }

        public bool CollapsibleDefault
        {
            get
            {
                return m_collapsibleDefault;
            }

            set
            {
                m_collapsibleDefault = value;
            }
        }

        public void CreateParameters(IEnumerable<Parameter> pInfos, IEnumerable<ParameterValue> pValues)
        {
            Stopwatch sw = Stopwatch.StartNew();

            //make sure no stale event handlers linger, memory leak
            ClearParameters();

            // Set after ClearParameters, which leaves it alone, and reset in the finally block so
            // an exception while building controls cannot leave change events suppressed.
            m_fRefreshing = true;
            //don't autosize controls on every rows/style add - we will later set to dock fill again
            tablePanel.Dock = DockStyle.None;
            // With Dock off, the table keeps this 1x1 size until the finally block docks it to
            // fill again.
            tablePanel.Size = new Size(1, 1);
            tablePanel.SuspendLayout();
            try
            {
                if (pInfos != null)
                {
                    var stopwatch = PerfMon.StartNew();

                    foreach (Parameter pInfo in pInfos)
                    {
                        ParameterControl pc = CreateControl(pInfo);
                        tablePanel.Controls.Add(pc);
                        // Hidden parameters still get a control, only an invisible one, so
                        // GetValues still returns their values and SetValues still sets them.
                        if (pInfo.Hidden)
                            pc.Visible = false;
                    }

                    stopwatch.LogInfo("Creating parameter controls:");
                    stopwatch.Reset();

                    // SetValues clears m_fRefreshing in its own finally block, so the flag is
                    // already false when the finally block below runs.
                    SetValues(pValues);

                    stopwatch.LogInfo("Setting parameter values:");

                }
            }
            finally
            {
                tablePanel.Dock = DockStyle.Fill;
                tablePanel.ResumeLayout();
                m_fRefreshing = false;
            }

            Logger.Performance.LogInfo(sw);
        }
        public void ClearParameters()
        {
            //unhook the event handlers to prevent memory leaks
            tablePanel.SuspendLayout();
            // Each handler is removed before its control is disposed; a delegate built from the
            // same method on the same instance matches the one added in CreateControl.
            foreach (Control ctrl in tablePanel.Controls)
            {
                if (ctrl is ParameterControl)
                {
                    (ctrl as ParameterControl).ParameterChanged -= new ParameterChangedEventHandler(pc_Changed);
                    (ctrl as ParameterControl).ParameterLookup -= new ParameterLookupEventHandler(pc_ParameterLookup);
                }
                // Buttons placed inside plain panels in the table also have their Click handler
                // removed.
                if (ctrl is Panel)
                {
                    foreach (var c in ((Panel)ctrl).Controls)
                    {
                        if (c is Button)
                            ((Button)c).Click -= new EventHandler(button_Click);
                    }
                }
            }
            // Copied out before Clear so the controls can still be disposed afterwards, because
            // Clear only detaches them.
            Control[] removed = tablePanel.Controls.Cast<Control>().ToArray();
            tablePanel.Controls.Clear();
            foreach (Control removedCtrl in removed)
                removedCtrl.Dispose();
            tablePanel.RowStyles.Clear();
            tablePanel.ResumeLayout();
        }

        public void SetValues(IEnumerable<ParameterValue> pValues)
        {
            // A null list returns at once, and an empty list leaves every control as it is.
            if (pValues == null)
                return;

            tablePanel.SuspendLayout();
            m_fRefreshing = true;
            try
            {
                foreach (ParameterValue pv in pValues)
                {
                    // Each value's Name must match a control name, that is, a parameter name given
                    // to CreateParameters.
                    var parameterControl = ((ParameterControl)tablePanel.Controls[pv.Name]);

                    parameterControl.Data = pv;
                }
            }
            finally
            {
                m_fRefreshing = false;
                tablePanel.ResumeLayout();
            }
        }
        public void SetValue(ParameterValue value)
        {
            // Unlike SetValues, this does not set m_fRefreshing, so a ParameterChanged raised
            // while Data is assigned reaches ValuesChanged; Refresh then repaints the control at
            // once.
            var c = (ParameterControl)tablePanel.Controls[value.Name];
            c.Data = value;
            c.Refresh();
        }
        public ParameterValueCollection GetValues()
        {
            return GetValues((IStringReplacer)null);
        }
        /// <summary>
        /// Walks the table in control order and skips non-parameter controls; only string values
        /// pass through the replacer, and all other values are returned unchanged.
        /// </summary>
        public ParameterValueCollection GetValues(IStringReplacer replacer)
        {
            ParameterValueCollection oValues = new ParameterValueCollection();
            foreach (Control ctrl in tablePanel.Controls)
            {
                ParameterControl pc = ctrl as ParameterControl;
                if (pc != null)
                {
                    object val = pc.Value;
                    if (replacer != null && val is string)
                    {
                        val = replacer.Replace((string)val);
                    }
                    oValues.Add(pc.Name, val);
                }
            }
            return oValues;
        }
        /// <summary>
        /// Reads the control's current Value directly, with no string replacement.
        /// </summary>
        public ParameterValue GetValue(string parameterName)
        {
            var c = (ParameterControl)tablePanel.Controls[parameterName];
            return new ParameterValue(c.Name, c.Value);
        }

        public bool ValidateParameters(out string[] invalidParams)
        {
            return ValidateParameters(null, out invalidParams);
        }
        /// <summary>
        /// Checks every control instead of stopping at the first failure, so invalidParams lists
        /// all failing names; returns true only when that list is empty.
        /// </summary>
        public bool ValidateParameters(IStringReplacer replacer, out string[] invalidParams)
        {
            System.Collections.Generic.List<string> bad = new System.Collections.Generic.List<string>();
            foreach (Control ctrl in tablePanel.Controls)
            {
                ParameterControl pc = ctrl as ParameterControl;
                if (pc != null && !pc.ValidateParameter(replacer))
                    bad.Add(ctrl.Name);
            }
            invalidParams = bad.ToArray();
            return bad.Count == 0;
        }

        /// <summary>
        /// Chooses the control class from the parameter type; Decorative throws
        /// NotSupportedException.
        /// </summary>
        ParameterControl CreateControl(Parameter info)
        {
            ParameterControl ctrl = null;
            switch (info.ParameterType)
            {
                case ParameterType.Separator:
                    ctrl = new ParameterSeparator(info);
                    break;
                case ParameterType.Heading:
                    ctrl = new ParameterHeading(info);
                    break;
                case ParameterType.Label:
                    ctrl = new ParameterLabel(info);
                    break;
                case ParameterType.CheckBox:
                    ctrl = new ParameterCheckBox(info);
                    break;
                case ParameterType.Edit:
                    ctrl = new ParameterEdit(info);
                    break;
                case ParameterType.PasswordEdit:
                    ctrl = new ParameterPasswordEdit(info);
                    break;
                case ParameterType.LookupEdit:
                    ctrl = new ParameterLookupEdit(info);
                    break;

                case ParameterType.List:
                    ctrl = new ParameterList(info);
                    break;
                case ParameterType.Combo:
                    ctrl = new ParameterCombo(info);
                    break;
                case ParameterType.DropDown:
                    ctrl = new ParameterDropDown(info);
                    break;
                case ParameterType.MultiList:
                    ctrl = new ParameterMultiList(info);
                    break;
                case ParameterType.Tree:
                    ctrl = new ParameterTree(info);
                    break;
                case ParameterType.MultiTree:
                    ctrl = new ParameterMultiTree(info);
                    break;
                case ParameterType.Slider:
                    ctrl = new ParameterSlider(info);
                    break;
                case ParameterType.UpDown:
                    ctrl = new ParameterUpDown(info);
                    break;
                case ParameterType.DatePicker:
                    ctrl = new ParameterDatePicker(info);
                    break;
                case ParameterType.DateRange:
                    ctrl = new ParameterDateRange(info);
                    break;
                case ParameterType.PeriodSelection:
                    ctrl = new ParameterPeriodSelection(info);
                    break;
                case ParameterType.Radio:
                    ctrl = new ParameterRadio(info);
                    break;

                case ParameterType.Decorative:
                    throw new NotSupportedException();
                default:
                    break;
            }
            ctrl.Name = info.Name;
            // Controls that are not docked are anchored top, left and right, so they stretch with
            // the table's width.
            if (ctrl.Dock == DockStyle.None)
            {
                ctrl.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            }
            // ClearParameters removes these two handlers before it disposes the control.
            ctrl.ParameterChanged += new ParameterChangedEventHandler(pc_Changed);
            ctrl.ParameterLookup += new ParameterLookupEventHandler(pc_ParameterLookup);
            ctrl.Collapsible = m_collapsibleDefault;
            return ctrl;
        }
        /// <summary>
        /// Forwards the request with the original control as sender, so the handler knows which
        /// parameter asked for a lookup.
        /// </summary>
        private void pc_ParameterLookup(object sender, ParameterLookupEventArgs e)
        {
            try
            {
                if (Lookup != null)
                {
                    Lookup(sender, e);
                }
            }
            catch (Exception ex)
            {
                EventLogger.LogError(ex.Message, 1001, ex);
                InfoBox.Show(ex);
            }

        }
        private void pc_Changed(object sender, ParameterChangedEventArgs e)
        {
            try
            {
                // Returns before forwarding while values are being set by code.
                if (m_fRefreshing)
                    return;
                //tie event notification to the current control
                if (ValuesChanged != null)
                {
                    ValuesChanged(sender, e);
                }
            }
            catch (Exception ex)
            {
                EventLogger.LogError(ex.Message, 1001, ex);
                InfoBox.Show(ex);
            }
        }
        /// <summary>
        /// The button's Name becomes ParameterName and its Tag, cast to string, becomes ButtonName
        /// in the event arguments; the container, not the button, is passed as the sender.
        /// </summary>
        private void button_Click(object sender, EventArgs e)
        {
            try
            {
                Button button = (Button)sender;
                //tie event notification to the current control
                if (ButtonClicked != null)
                {
                    ButtonClicked(this, new ButtonClickedEventArgs(button.Name, (string)button.Tag));
                }
            }
            catch (Exception ex)
            {
                EventLogger.LogError(ex.Message, 1001, ex);
                InfoBox.Show(ex);
            }
        }
    }

    /// <summary>
    /// Carries which button was clicked and for which parameter; the constructors are internal, so
    /// only this assembly creates instances, and the parameterless one leaves both names null.
    /// </summary>
    public class ButtonClickedEventArgs : EventArgs
    {
        private string m_paramName;
        private string m_buttonName;
        public string ParameterName
        {
            get { return m_paramName; }
        }
        public string ButtonName
        {
            get { return m_buttonName; }
        }
        internal ButtonClickedEventArgs() { }
        internal ButtonClickedEventArgs(string paramName, string buttonName)
        {
            m_paramName = paramName;
            m_buttonName = buttonName;
        }
    }
}
