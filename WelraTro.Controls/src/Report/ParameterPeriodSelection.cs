/*
 * Shows a report period parameter as a drop-down of localized range presets plus start and end
 * date pickers. Choosing a preset computes its period and fills both pickers. Editing either
 * picker switches the drop-down to Custom, and the drop-down handler then raises the postback. The
 * m_rangeEventLock flag stops the two handlers from triggering each other, and it also silences
 * them while Data loads a stored interval. Value packs the current range and both dates into a
 * PeriodInterval.
 */
using System;
using System.Windows.Forms;
using WelraTro.Reporting;
using WelraTro.Reporting.Report.Definition;
using WelraTro.Reporting.Period;
using WelraTro.Toolkit;

namespace WelraTro.Controls.Report
{
    public class ParameterPeriodSelection : ParameterControl
    {
        /// <summary>
        /// This flag is set while code, not the user, is changing the drop-down or the pickers.
        /// </summary>
        private bool m_rangeEventLock;

        private ComboBox m_cmbRange;
        private DateTimePicker m_dtpStart;
        private DateTimePicker m_dtpEnd;

        internal ParameterPeriodSelection(Parameter info) : base(info)
        {
            AddLabel(info);

            m_cmbRange = new ComboBox(){ DropDownStyle = ComboBoxStyle.DropDownList };
            AddControl(m_cmbRange);
            m_cmbRange.DataSource = Localizer.LocalizeEnum(typeof(PeriodRangeNoFuture));
            m_cmbRange.DisplayMember = "Name";
            m_cmbRange.ValueMember = "Value";

            m_dtpStart = new DateTimePicker() { Format = DateTimePickerFormat.Short };
            AddControl(m_dtpStart);

            m_dtpEnd = new DateTimePicker() { Format = DateTimePickerFormat.Short };
            AddControl(m_dtpEnd);

            // The handlers are attached last, so assigning DataSource above can't run them before
            // the pickers exist.
            m_cmbRange.SelectedValueChanged += m_cmbRange_SelectedValueChanged;
            m_dtpStart.ValueChanged += DateValueChanged;
            m_dtpEnd.ValueChanged += DateValueChanged;
        }

        private void DateValueChanged(object sender, EventArgs e)
        {
            if (!m_rangeEventLock)
            {
                m_cmbRange.SelectedValue = PeriodRangeNoFuture.Custom;
            }
        }

        private void m_cmbRange_SelectedValueChanged(object sender, EventArgs e)
        {
            if (m_rangeEventLock)
            {
                return;
            }
            // Without the lock, writing the computed dates would fire DateValueChanged and switch
            // the selection back to Custom.
            m_rangeEventLock = true;

            var range = GetRange();
            if (range != PeriodRange.Custom)
            {
                var period = new PeriodCalculator().GetPeriod(range);
                m_dtpStart.Value = period.StartDate;
                m_dtpEnd.Value = period.EndDate;
            }

            m_rangeEventLock = false;

            DoParameterPostback(sender, e);
        }

        private PeriodRange GetRange()
        {
            // When nothing is selected, the range counts as Custom.
            if (m_cmbRange.SelectedValue != null)
            {
                return (PeriodRange)m_cmbRange.SelectedValue;
            }
            return PeriodRange.Custom;
        }

        public DateTime StartDate
        {
            get { return m_dtpStart.Value; }
            set { m_dtpStart.Value = value; }
        }

        public DateTime EndDate
        {
            get { return m_dtpEnd.Value; }
            set { m_dtpEnd.Value = value; }
        }

        public override ParameterValue Data
        {
            set
            {
                if (value.HasValue && value.Value is PeriodInterval interval)
                {
                    m_rangeEventLock = true;
                    // The stored range is mapped to the drop-down's enum by its numeric value.
                    m_cmbRange.SelectedValue = (PeriodRangeNoFuture)(int)interval.Range;
                    // If the start date is at or before the picker's minimum, neither picker is
                    // written and both keep their current dates.
                    if (interval.StartDate > DateTimePicker.MinimumDateTime)
                    {
                        m_dtpStart.Value = interval.StartDate;
                        m_dtpEnd.Value = interval.EndDate;
                    }
                    m_rangeEventLock = false;
                }
            }
        }

        override public object Value
        {
            get
            {
                return new PeriodInterval(GetRange(), StartDate, EndDate);
            }
        }

    }
}
