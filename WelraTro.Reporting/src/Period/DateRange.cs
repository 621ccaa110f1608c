/*
 * An interval set by concrete start and end dates, whose period ids are looked up through a period
 * provider on every access. Start asks the provider for the start date's period with returnMax
 * false, and End asks for the end date's period with returnMax true. Dates formats the raw dates
 * directly, while Periods and ToString use the looked-up period ids.
 */
using System;
using WelraTro.Toolkit;
using WelraTro.Toolkit.StringTemplate;

namespace WelraTro.Reporting.Period
{
	internal class DateRange : IInterval
	{
		#region Fields

		private readonly IPeriodProvider periodProvider;
		/// <summary>
		/// These defaults are overwritten by the constructor, which sets both dates.
		/// </summary>
		private readonly DateTime startDate = PeriodEntry.MinDate;
		private readonly DateTime endDate = PeriodEntry.MaxDate;

		#endregion

		#region Constructors

		internal DateRange(IPeriodProvider perProvider, DateTime from, DateTime to)
		{
			periodProvider = perProvider;

			startDate = from;
			endDate = to;
		}

		#endregion

		#region Properties

		#region IStartEnd Members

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
			get { return startDate; }
		}

		public DateTime EndDate
		{
			get { return endDate; }
		}

		#endregion

		#region IInterval Members

		public string Dates
		{
			get { return string.Format("'{0}':'{1}'", new DateTimeTypeExtender(startDate).SqlDate, new DateTimeTypeExtender(endDate).SqlDate); }
		}

		public string Periods
		{
			get { return string.Format("'{0}':'{1}'", Start, End); }
		}

		private PeriodInfo FromPeriod
		{
			get { return periodProvider.GetPeriod(startDate, false); }
		}

		private PeriodInfo ToPeriod
		{
			get { return periodProvider.GetPeriod(endDate, returnMax: true); }
		}

		public IInterval WholeYear
		{
			// Builds a new range from the start date of FromPeriod's YearStart to the end date of
			// ToPeriod's YearEnd, widening the interval to whole years.
			get { return new DateRange(periodProvider, FromPeriod.YearStart.StartDate, ToPeriod.YearEnd.EndDate); }
		}

		#endregion

		#region Overrides of Object

		public override string ToString()
		{
			return Periods;
		}

		#endregion

		#endregion

		#region Methods
		#endregion
	}
}
