/*
 * Resolves periods from dates, indexes, year-and-period pairs or date expressions. It also exposes
 * the current period, the period ids grouped by year, and the period count. DateRange and
 * PeriodSpan use returnMax to ask for the period at the end of an interval.
 */
using System.Collections.Generic;
using WelraTro.Reporting.Rql;

namespace WelraTro.Reporting.Period
{
	public interface IPeriodProvider
	{
		#region Methods

		PeriodInfo GetPeriod(object dateExpression);

		PeriodInfo GetPeriod(System.DateTime dt, bool returnMax);

		PeriodInfo GetPeriod(int index, bool returnMax);

		PeriodInfo GetPeriod(int year, int periodInYear, bool returnMax);

		string GetFunction(string periodFct, string periodId);

		object GetValue(string expr);

		#endregion

		#region Properties

		PeriodInfo CurrentPeriod { get; }

		IDictionary<int, PeriodIds> PeriodsByYear { get; }

		bool IsPeriodId(string periodId);

		bool IsPeriodColumn(string name);

		int PeriodCount { get; }

		#endregion
	}
}
