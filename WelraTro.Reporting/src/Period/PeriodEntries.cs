/*
 * Stores fiscal period entries in an insertion-ordered list and in a dictionary keyed by period
 * id, and provides PeriodIds, an ascending set of numeric ids. PeriodCalc's binary searches rely
 * on the list order matching date order and fiscal year and period order. Each entry compares a
 * date, or a fiscal year and period key, against itself to steer those searches.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace WelraTro.Reporting.Period
{
    public class PeriodIds : IReadOnlyCollection<int>
    {
        private readonly IReadOnlyCollection<int> _sortedPeriodIds;

        public PeriodIds(params int[] periodIds) : this((IEnumerable<int>)periodIds)
        { }

        public PeriodIds(IEnumerable<PeriodEntry> entries) : 
            this(System.Linq.Enumerable.Select(entries, e => e.PeriodId))
        { }

        public PeriodIds(IEnumerable<string> periodIds) : 
            this(System.Linq.Enumerable.Select(periodIds, int.Parse))
        { }

        public PeriodIds(IEnumerable<int> periodIds)
        {
            // Ids are sorted ascending into an array and duplicates are kept. The string
            // constructor uses int.Parse, so a non-numeric id throws FormatException.
            _sortedPeriodIds = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.OrderBy(periodIds, i => i));
        }

        public IEnumerator<int> GetEnumerator()
        {
            return _sortedPeriodIds.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public int Count => _sortedPeriodIds.Count;
    }

    [DebuggerDisplay("{PeriodId,nq} {StartDate,nq} - {EndDate,nq}")]
    public class PeriodEntry
    {
        public int PeriodIndex { get; }
        public DateTime StartDate { get; }
        public DateTime EndDate { get; }
        public string PeriodId { get; }
        public int FiscYear { get; }
        public int FiscPer { get; }
        /// <summary>
        /// Far bounds used for dates that cannot be resolved and for sentinel periods.
        /// </summary>
        internal static readonly DateTime MinDate = new DateTime(1900, 1, 1);
        internal static readonly DateTime MaxDate = new DateTime(2199, 12, 31);
        public PeriodEntry(int index, DateTime startDate, DateTime endDate, string id, int year, int period)
        {
            PeriodIndex = index;
            StartDate = startDate;
            EndDate = endDate;
            PeriodId = id;
            FiscYear = year;
            FiscPer = period;
        }

        internal int CompareDate(DateTime dt)
        {
            // Start and end are both inclusive. A result of -1 means the date lies before this
            // entry, and 1 means it lies after it.
            if (dt < StartDate) return -1;
            return dt > EndDate ? 1 : 0;
        }

        internal int CompareYearPeriod(int year, int periodInYear)
        {
            if (year < FiscYear) return -1;
            // Orders by fiscal year, then by period number. For an entry in period 5 and a
            // same-year key with period 3, the result is 3.CompareTo(5), which is negative, so the
            // key lies before the entry.
            return year > FiscYear ? 1 : periodInYear.CompareTo(FiscPer);
        }
    }

	public class PeriodEntries : IEnumerable<PeriodEntry>
	{
	    public DateTime LastChecked { get; set; }
        internal string[] MainColumns { get; }
        private readonly IList<PeriodEntry> _entries = new List<PeriodEntry>();
        private readonly IDictionary<string, PeriodEntry> _lookup = new Dictionary<string, PeriodEntry>();

        public PeriodEntries(string[] mainColumns)
        {
            LastChecked = DateTime.Now;
            MainColumns = mainColumns;
        }

        public void Insert(int position, PeriodEntry entry)
        {
            _entries.Insert(position, entry);
            // Add throws ArgumentException for an id already present, after the list insert above
            // has already run.
            _lookup.Add(entry.PeriodId, entry);
        }

		public int Count => _entries.Count;

	    public PeriodEntry this[int index] => _entries[index];

	    public PeriodEntry this[string id] =>
            _lookup.TryGetValue(id, out PeriodEntry entry) ? entry : null;

	    public IEnumerator<PeriodEntry> GetEnumerator()
	    {
	        return _entries.GetEnumerator();
	    }

	    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
	    {
	        return GetEnumerator();
	    }
	}
}
