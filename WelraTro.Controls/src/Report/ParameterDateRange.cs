/*
 * Shows a report parameter as a month calendar with week numbers, two months stacked in one
 * column, and a selection of up to 365 days. Its value is the selection's start and end, and date
 * changes trigger postback when the parameter enables it.
 */
using System.Drawing;
using System.Windows.Forms;
using WelraTro.Reporting.Report.Definition;

namespace WelraTro.Controls.Report
{
    public class ParameterDateRange : ParameterControl
    {
        private MonthCalendar moc;

        internal ParameterDateRange(Parameter info) : base(info)
        {
            AddLabel(info);
            moc = new MonthCalendar()
            {
                ShowWeekNumbers = true,
                CalendarDimensions = new Size(1, 2),
                MaxSelectionCount = 365
            };
            AddControl(moc);
            
            if (info.Postback)
            {
                moc.DateChanged += DoParameterPostback;
            }
        }

		override public WelraTro.Reporting.ParameterValue Data
        {
            set
            {
            }
        }

        override public object Value
        {
            get
            {
                // The array has two elements with the start first, so a single-day selection gives
                // two equal dates.
                return new object[] { moc.SelectionStart, moc.SelectionEnd };
            }
        }

    }
}
