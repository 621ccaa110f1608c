/*
 * An interval given by start and end period indexes, which are turned into periods through the
 * provider on every access. StartDate, EndDate and Dates come from the resolved periods' dates,
 * and Periods from their ids. WholeYear widens the span to the indexes of the year-start and
 * year-end periods.
 */
using System;
using WelraTro.Toolkit.StringTemplate;

namespace WelraTro.Reporting.Period
{
	public class PeriodSpan : IInterval
	{
		#region Fields

		private readonly IPeriodProvider periodProvider;
		/// <summary>
		/// The constructor overwrites both defaults.
		/// </summary>
		internal readonly int From = -1;
		internal readonly int To = PeriodEntry.MaxDate.Year;

		#endregion

		#region Constructors

		internal PeriodSpan(IPeriodProvider perProvider, int from, int to)
		{
			periodProvider = perProvider;

			From = from;
			To = to;
		}

		#endregion

		#region Properties

		public string Start
		{
			get { return FromPeriod.PeriodId; }
		}

		public string End
		{
			get { return ToPeriod.PeriodId; }
		}

		public DateTime StartDate
		{
			get { return FromPeriod.StartDate; }
		}

		public DateTime EndDate
		{
			get { return ToPeriod.EndDate; }
		}

		/// <summary>
		/// Gets the dates expression of the period in the WelraTro format, e.g. 'YYYY MM DD':'YYYY MM DD'
		/// </summary>
		public string Dates
		{
			get { return string.Format("'{0}':'{1}'", new DateTimeTypeExtender(FromPeriod.StartDate).SqlDate, new DateTimeTypeExtender(ToPeriod.EndDate).SqlDate); }
		}

		public string Periods
		{
			get { return string.Format("'{0}':'{1}'", FromPeriod.PeriodId, ToPeriod.PeriodId); }
		}

		internal PeriodInfo FromPeriod
		{
			// returnMax is true only when From is at or past PeriodCount. For example, with 24
			// periods, index 24 asks for the maximum period.
			get { return periodProvider.GetPeriod(From, From >= periodProvider.PeriodCount); }
		}

		internal PeriodInfo ToPeriod
		{
			// returnMax is true for any To above -1, so only -1 or lower asks for a non-maximum
			// period.
			get { return periodProvider.GetPeriod(To, To > -1); }
		}

		public IInterval WholeYear
		{
			get { return new PeriodSpan(periodProvider, FromPeriod.YearStart.Index, ToPeriod.YearEnd.Index); }
		}

		#endregion

		public override string ToString()
		{
			return Periods;
		}
	}
}
