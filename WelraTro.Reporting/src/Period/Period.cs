/*
 * Holds a date span with its inclusive day count. When start equals end it also records that
 * date's day, week, month, quarter and year, and otherwise leaves them null. Implicit conversions
 * to and from PeriodInterval keep the range kind.
 */
using System;

namespace WelraTro.Reporting.Period
{
	public struct Period
	{
		public PeriodRange Range;
		public DateTime StartDate;
		public DateTime EndDate;
		public int Days;
		public int? Day;
		public int? Week;
		public int? Month;
		public int? Quarter;
		public int? Year;

		public Period(DateTime date) : this(date, date)
		{
		}

		public Period(DateTime start, DateTime end)
		{
			Range = PeriodRange.Custom;
			StartDate = start;
			EndDate = end;
			var span = end.Subtract(start);
			// A day from midnight to 23:59:59.996 spans 0.99999 days, which truncates to 0, so
			// Days is 1.
			Days = (int) span.TotalDays + 1;
			if (start == end)
			{
				Day = start.Day;
				Week = PeriodCalculator.GetWeekOfYear(start);
				Month = start.Month;
				Quarter = ((start.Month - 1) / 3) + 1;
				Year = start.Year;
			}
			else
			{
				Year = Quarter = Month = Week = Day = null;
			}
		}

		public static implicit operator PeriodInterval(Period p)
		{
			return new PeriodInterval(p.Range, p.StartDate, p.EndDate);
		}

		public static implicit operator Period(PeriodInterval interval)
		{
			var period = new Period(interval.StartDate, interval.EndDate);
			period.Range = interval.Range;
			return period;
		}
	}
}
