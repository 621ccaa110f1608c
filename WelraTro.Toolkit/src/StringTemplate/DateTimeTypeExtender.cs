/*
 * Wraps a DateTime so template paths can read its parts, boundary dates and formatted strings, and
 * can call date arithmetic. ComplexToken builds it through the one-argument constructor, and
 * StringTemplate.GetValue turns it back into the DateTime through ConvertFrom.
 */
using System;
using System.Globalization;

namespace WelraTro.Toolkit.StringTemplate
{
    public class DateTimeTypeExtender : ITypeExtender
    {
        private DateTime m_dt;

        public DateTimeTypeExtender(DateTime dt)
        {
            m_dt = dt;
        }

        public int Year => m_dt.Year;
        public int Month=> m_dt.Month;
        public int Day => m_dt.Day;
        public int DayOfYear => m_dt.DayOfYear;
        public DayOfWeek DayOfWeek => m_dt.DayOfWeek;
        /// <summary>
        /// Uses the invariant culture's calendar, week rule and first weekday, so the number does
        /// not change with the current culture.
        /// </summary>
        public int WeekOfYear => Calendar.GetWeekOfYear(m_dt, FormatInfo.CalendarWeekRule, FormatInfo.FirstDayOfWeek);
        /// <summary>
        /// Subtracts the weekday number from the date at midnight; Sunday is 0, so a Wednesday
        /// moves back 3 days to Sunday.
        /// </summary>
        public DateTime WeekStart => m_dt.Date.AddDays(-1 * (int)DayOfWeek);
        public DateTime YearStart => new DateTime(m_dt.Year, 1, 1);
        public DateTime YearEnd => new DateTime(m_dt.Year, 12, 31);
        public DateTime MonthStart => new DateTime(m_dt.Year, m_dt.Month, 1);
        public DateTime MonthEnd {
            get
            {
                // Takes the first of the month, adds one month and subtracts one day; for February
                // in a leap year this gives the 29th.
                var dt = new DateTime(m_dt.Year, m_dt.Month, 1);
                dt = dt.AddMonths(1);

                return dt.AddDays(-1);
            }
        }
        public DateTime Utc => m_dt.ToUniversalTime();
        public string SqlDate => ToString("yyyy-MM-dd");
        public string SqlDateTime => ToString("s");

        private static DateTimeFormatInfo FormatInfo => DateTimeFormatInfo.InvariantInfo;
        private static Calendar Calendar => CultureInfo.InvariantCulture.Calendar;

        public int ToInt()
        {
            // Packs the date as yyyyMMdd digits: month 3, day 7 adds 307 to year × 10000.
            return m_dt.Year * 10000 + m_dt.Month * 100 + m_dt.Day;
        }

        public DateTime AddDays(int cnt)
        {
            return m_dt.AddDays(cnt);
        }

        public DateTime AddMonths(int cnt)
        {
            return m_dt.AddMonths(cnt);
        }

        public DateTime AddYears(int cnt)
        {
            return m_dt.AddYears(cnt);
        }

        public override string ToString()
        {
            return m_dt.ToString();
        }

        public string ToString(string format)
        {
            return m_dt.ToString(format);
        }

        object ITypeExtender.ConvertFrom(object extender)
        {
            return ((DateTimeTypeExtender)extender).m_dt;
        }

        object ITypeExtender.ConvertTo(object value)
        {
            return new DateTimeTypeExtender((DateTime)value);
        }
    }
}
