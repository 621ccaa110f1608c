/*
 * Builds Period values for today, and for this, next or last day, week, month, quarter or year,
 * relative to the local clock. GetPeriod maps a range to a unit and direction. Offset moves the
 * time by one unit, Start truncates it to that unit's boundary, and End adds one unit and
 * subtracts Accuracy milliseconds so the end falls just before the next boundary. The chosen range
 * is then written onto the result, replacing the Custom kind set by the Period constructor.
 */
using System;
using System.Globalization;

namespace WelraTro.Reporting.Period
{
    public class PeriodCalculator
    {
        private const double Accuracy = 3.3333333333333335;

        public static DateTimeFormatInfo FormatInfo => DateTimeFormatInfo.InvariantInfo;

        public static Calendar Calendar => CultureInfo.InvariantCulture.Calendar;

        public static int GetWeekOfYear(DateTime date)
        {
            // Uses the invariant culture's week rule and first day of week, not the current
            // culture's.
            return Calendar.GetWeekOfYear(date, FormatInfo.CalendarWeekRule, FormatInfo.FirstDayOfWeek);
        }

        public Period GetPeriod(PeriodRange range)
        {
            // Next and Previous use this captured time, while Current reads the clock again.
            var now = DateTime.Now;
            Period p;
            switch (range)
            {
                case PeriodRange.Today: p = Current(PeriodUnit.Day); break;
                case PeriodRange.ThisWeek: p = Current(PeriodUnit.Week); break;
                case PeriodRange.ThisMonth: p = Current(PeriodUnit.Month); break;
                case PeriodRange.ThisQuarter: p = Current(PeriodUnit.Quarter); break;
                case PeriodRange.ThisYear: p = Current(PeriodUnit.Year); break;

                case PeriodRange.Tomorrow: p = Next(PeriodUnit.Day, now); break;
                case PeriodRange.NextWeek: p = Next(PeriodUnit.Week, now); break;
                case PeriodRange.NextMonth: p = Next(PeriodUnit.Month, now); break;
                case PeriodRange.NextQuarter: p = Next(PeriodUnit.Quarter, now); break;
                case PeriodRange.NextYear: p = Next(PeriodUnit.Year, now); break;

                case PeriodRange.Yesterday: p = Previous(PeriodUnit.Day, now); break;
                case PeriodRange.LastWeek: p = Previous(PeriodUnit.Week, now); break;
                case PeriodRange.LastMonth: p = Previous(PeriodUnit.Month, now); break;
                case PeriodRange.LastQuarter: p = Previous(PeriodUnit.Quarter, now); break;
                case PeriodRange.LastYear: p = Previous(PeriodUnit.Year, now); break;

                // Any other range, Custom included, yields a default Period with zero dates and
                // zero days, tagged with that range.
                default: p = new Period(); break;
            }
            p.Range = range;
            return p;
        }

        private Period Current(PeriodUnit unit)
        {
            var now = DateTime.Now;
            var start = Start(unit, now);
            var end = End(unit, start);
            // Start and end differ, so the Period leaves Day through Year null. A day counts as 1
            // day and a week as 7, since the span falls just short of whole days.
            return new Period(start, end);
        }

        private Period Next(PeriodUnit unit, DateTime date)
        {
            // Offsetting before truncating avoids skipped months: AddMonths(1) from the 31st lands
            // on the last day of a shorter month, which Start then moves to its 1st.
            var start = Start(unit, Offset(unit, date, 1));
            var end = End(unit, start);
            return new Period(start, end);
        }

        private Period Previous(PeriodUnit unit, DateTime date)
        {
            var start = Start(unit, Offset(unit, date, -1));
            var end = End(unit, start);
            return new Period(start, end);
        }

        private static DateTime Start(PeriodUnit unit, DateTime date)
        {
            switch (unit)
            {
                case PeriodUnit.Hour:
                    return new DateTime(date.Year, date.Month, date.Day, date.Hour, 0, 0);
                case PeriodUnit.Day:
                    return new DateTime(date.Year, date.Month, date.Day);
                case PeriodUnit.Week:
                    // Steps back by the weekday number and forward by the first day of week. With
                    // the invariant Sunday start, a Wednesday (3) moves back three days.
                    return new DateTime(date.Year, date.Month, date.Day)
                        .AddDays(-(int) date.DayOfWeek + (int) FormatInfo.FirstDayOfWeek);
                case PeriodUnit.Month:
                    return new DateTime(date.Year, date.Month, 1);
                case PeriodUnit.Quarter:
                    // August (8) gives ((7/3)*3)+1 = 7, so the quarter starts on 1 July.
                    return new DateTime(date.Year, 
                        (((date.Month - 1) / 3) * 3) + 1, 1);
                case PeriodUnit.Year:
                    return new DateTime(date.Year, 1, 1);
                default:
                    // Units without a case give DateTime's default value, here and in End and
                    // Offset.
                    return new DateTime();
            }
        }

        private static DateTime End(PeriodUnit unit, DateTime date)
        {
            switch (unit)
            {
                case PeriodUnit.Hour:
                    return date.AddHours(1).AddMilliseconds(-Accuracy);
                case PeriodUnit.Day:
                    return date.AddDays(1).AddMilliseconds(-Accuracy);
                case PeriodUnit.Week:
                    return date.AddDays(7).AddMilliseconds(-Accuracy);
                case PeriodUnit.Month:
                    return date.AddMonths(1).AddMilliseconds(-Accuracy);
                case PeriodUnit.Quarter:
                    return date.AddMonths(3).AddMilliseconds(-Accuracy);
                case PeriodUnit.Year:
                    return date.AddYears(1).AddMilliseconds(-Accuracy);
                default:
                    return new DateTime();
            }
        }

        private static DateTime Offset(PeriodUnit type, DateTime date, int count)
        {
            switch (type)
            {
                case PeriodUnit.Hour:
                    return date.AddHours(count);
                case PeriodUnit.Day:
                    return date.AddDays(count);
                case PeriodUnit.Week:
                    return date.AddDays(7*count);
                case PeriodUnit.Month:
                    return date.AddMonths(count);
                case PeriodUnit.Quarter:
                    return date.AddMonths(3*count);
                case PeriodUnit.Year:
                    return date.AddYears(count);
                default:
                    return new DateTime();
            }
        }

    }
}
