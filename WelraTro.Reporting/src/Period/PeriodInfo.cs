/*
 * Exposes one fiscal period entry together with its provider, and navigates from it by entry index
 * (Add, Extend), by period number within the same fiscal year (SetIndex and the quarter and year
 * members), and by fiscal years. Indexes outside the entry list become sentinel periods built by
 * the index constructor. Lookups that miss return the provider's sentinels.
 */
using System;
using System.Diagnostics;
using WelraTro.Toolkit.StringTemplate;

namespace WelraTro.Reporting.Period
{
    [DebuggerDisplay("{PeriodId,nq} {StartDate,nq} - {EndDate,nq}")]
    public class PeriodInfo : IInterval, IStartEnd, IComparable
    {
        private readonly IPeriodProvider _periodProvider;
        private readonly PeriodEntry _entry;

        internal PeriodInfo(IPeriodProvider periods, PeriodEntry entry)
		{
		    _periodProvider = periods;
		    _entry = entry;
        }

        internal PeriodInfo(IPeriodProvider periods, int index)
        {
            _periodProvider = periods;
            var periodCount = _periodProvider.PeriodCount;
            // With no entries or a negative index, the period collapses to MinDate, with period
            // number 0 and MinDate's year as its id.
            if (periodCount == 0 || index < 0)
                _entry = new PeriodEntry(index, PeriodEntry.MinDate, PeriodEntry.MinDate,
                    PeriodEntry.MinDate.Year.ToString(), PeriodEntry.MinDate.Year, 0);
            else
            {
                // Other indexes borrow the id and fiscal data of the nearest entry. Past the end,
                // e.g. index 30 with 24 entries, start and end become MaxDate, the year is
                // MaxDate's year and the period number is 25. Inside the list, the end is the next
                // entry's start less 2 ms, not the entry's own EndDate.
                var closest = _periodProvider.GetPeriod(Math.Min(index, periodCount - 1), true);
                var start = index < periodCount 
                    ? PeriodCalc.GetSafeDate(closest.StartDate)
                    : PeriodEntry.MaxDate;
                var end = (index < periodCount - 1) ? 
                    _periodProvider.GetPeriod(index + 1, true).StartDate.AddMilliseconds(-2)
                    : PeriodEntry.MaxDate;
                var year = index >= periodCount ? PeriodEntry.MaxDate.Year : closest.FiscYear;
                var per = index < periodCount ? closest.FiscPer : periodCount + 1;

                _entry = new PeriodEntry(index, start, end, closest.PeriodId, year, per);
            }
		}

        internal int Index => _entry.PeriodIndex;

	    public DateTime StartDate => _entry.StartDate;

	    public string Start => PeriodId;

	    public DateTime EndDate => _entry.EndDate;

	    public string End => PeriodId;

	    public PeriodInfo QuarterStart => SetIndex(QuarterStartIndex);

	    public PeriodInfo QuarterEnd => SetIndex(QuarterEndIndex);

	    public PeriodInfo YearStart => SetIndex(1);

	    public PeriodInfo YearEnd
	    {
	        get
	        {
	            var plus = YearStart.AddYears(1);
	            // Steps back one entry from period 1 of the next fiscal year. If no next year
	            // exists, AddYears returns the after-end sentinel, whose end is MaxDate, and that
	            // sentinel is returned.
	            return plus.EndDate < PeriodEntry.MaxDate ? plus.Add(-1) : plus;
	        }
	    }

	    public string PeriodId => _entry.PeriodId;

	    public int FiscYear => _entry.FiscYear;

	    public int FiscPer => _entry.FiscPer;

        public string Dates => $"'{new DateTimeTypeExtender(StartDate).SqlDate}':'{new DateTimeTypeExtender(EndDate).SqlDate}'";

	    public string Periods => $"'{PeriodId}'";

        public PeriodInfo SetIndex(int periodInYear)
        {
            return _periodProvider.GetPeriod(FiscYear, periodInYear, false);
        }

        public PeriodInfo Add(int numberOfPeriods)
        {
            // Only an entry inside the list moves, and a sentinel returns itself. A target beyond
            // either end becomes a sentinel through the index constructor.
            return _entry.PeriodIndex >= 0 && _entry.PeriodIndex < _periodProvider.PeriodCount
                ? new PeriodInfo(_periodProvider, _entry.PeriodIndex + numberOfPeriods)
                : this;
        }

	    public PeriodInfo AddYears(int numberOfYears)
	    {
            // Keeps the period number. A forward miss gives the after-end sentinel and a backward
            // miss gives the before-start one.
            return _periodProvider.GetPeriod(FiscYear + numberOfYears, FiscPer, numberOfYears > 0);
	    }

	    public IInterval Extend(int numberOfPeriods)
	    {
	        // Both branches pass the lower index first.
	        return numberOfPeriods >= 0
                ? new PeriodSpan(_periodProvider, _entry.PeriodIndex, _entry.PeriodIndex + numberOfPeriods)
                : new PeriodSpan(_periodProvider, _entry.PeriodIndex + numberOfPeriods, _entry.PeriodIndex);
        }

        public IInterval ExtendYears(int numberOfYears)
        {
            var end = AddYears(numberOfYears);
            return numberOfYears >= 0 
                ? new PeriodSpan(_periodProvider, _entry.PeriodIndex, end.Index)
                : new PeriodSpan(_periodProvider, end.Index, _entry.PeriodIndex);
        }

	    private int QuarterStartIndex
	    {
	        get
	        {
	            // For example, 12 periods a year give 3 periods per quarter, so
	            // period 8 gives ((7/3)*3)+1 = 7 as the quarter start.
	            var periodsPerQuarter = YearEnd.FiscPer / 4;
	            return periodsPerQuarter == 0 ? 1 : Math.Min((FiscPer - 1) / periodsPerQuarter, 3) * periodsPerQuarter + 1;
	        }
	    }

	    private int QuarterEndIndex
	    {
	        get
	        {
	            var yearEnd = YearEnd.FiscPer;
	            var periodsPerQuarter = yearEnd / 4;
	            if (periodsPerQuarter == 0) return yearEnd;
                var quarter = (FiscPer - 1) / periodsPerQuarter;
	            // With 13 periods there are 3 per quarter, and period 13 gives quarter 4, which is
	            // capped so the last quarter ends at 13. With 12 periods, period 8 gives quarter 2
	            // and ends at 9.
	            return quarter >= 3 ? yearEnd : quarter * periodsPerQuarter + periodsPerQuarter;
	        }
	    }

	    public IInterval WholeQuarter =>
            new PeriodSpan(_periodProvider, SetIndex(QuarterStartIndex).Index, SetIndex(QuarterEndIndex).Index);

	    public IInterval WholeYear =>
            new PeriodSpan(_periodProvider, YearStart.Index, YearEnd.Index);

        [IgnoreToken]
        public override string ToString() => "'" + PeriodId + "'";

        [IgnoreToken]
        public int CompareTo(object obj)
        {
            var other = obj as PeriodInfo;
            // This instance sorts before any non-PeriodInfo object. Ids compare as strings under
            // the current culture, so "10" sorts before "9".
            return other == null ? -1 : PeriodId.CompareTo(other.PeriodId);
        }
    }
}
