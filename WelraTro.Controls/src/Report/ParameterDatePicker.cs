/*
 * Shows a report parameter as one short-format date picker. Its ValueChanged triggers the
 * parameter postback only when the parameter definition enables postback.
 */
using System.Windows.Forms;
using WelraTro.Reporting.Report.Definition;
using WelraTro.Toolkit;
using WelraTro.Reporting;
using System;

namespace WelraTro.Controls.Report
{
    public class ParameterDatePicker : ParameterControl
    {
        private DateTimePicker dtp;

        internal ParameterDatePicker(Parameter info) : base(info)
        {
            AddLabel(info);
            dtp = new DateTimePicker() { Format = DateTimePickerFormat.Short };
            AddControl(dtp);

            if (info.Postback)
            {
                dtp.ValueChanged += DoParameterPostback;
            }
        }

        override public ParameterValue Data
        {
            set
            {
                // Without HasValue the picker keeps its current date. A value that is not a
                // DateTime goes through its string form, and a string that won't parse falls back
                // to the current time.
                if (value.HasValue)
                {
                    DateTime date;
                    if (value.Value is DateTime)
                    {
                        date = (DateTime)value.Value;
                    }
                    else
                    {
                        if (!DateTime.TryParse(value.Value.ToString(), out date))
                        {
                            date = DateTime.Now;
                        }
                    }
                    dtp.Value = date;
                }
            }
        }

        override public object Value
        {
            get { return dtp.Value; }
        }

    }
}
