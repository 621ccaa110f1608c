/*
 * Resolves date expressions, period ids and indexes against a list of fiscal period entries, and
 * builds intervals from them such as month, calendar year or fiscal year to date and whole years.
 * Lookups by date or by fiscal year and period use a binary search, which needs the entries sorted
 * by date and by year and period. Fiscal-year walks need each year's entries to be contiguous.
 * Misses fall back to sentinel periods before the first or after the last entry. The instance is
 * exposed as a template token, and named function templates get "[]" replaced by a period id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using WelraTro.Toolkit;
using WelraTro.Toolkit.StringTemplate;

namespace WelraTro.Reporting.Period
{
    /// <summary>
    /// Calculates period relations
    /// </summary>
	public class PeriodCalc : IPeriodProvider
	{
		/// <summary>
		/// Ends up holding the recursive template built in the constructor, which wraps the
		/// supplied or default non-recursive replacer; GetValue casts it back to StringTemplate.
		/// </summary>
		private readonly IStringReplacer _replacer;
		private readonly PeriodEntries _periodEntries;
		private readonly PeriodInfo _minPeriod;
		private readonly PeriodInfo _maxPeriod;
	    private readonly Lazy<IDictionary<int, PeriodIds>> _periodsByYear;
        private readonly Dictionary<string, string> _functionExpressions;
        private int _periodsInYear = -1;

        public PeriodCalc(PeriodEntries periodEntries, IEnumerable<NameValueItem<string>> functionExpressions = null, IStringReplacer replacer = null)
		{
		    _replacer = replacer ?? 
                new StringTemplate(null, isRecursive: false);
			_periodEntries = periodEntries;
			// _periodEntries must already be set here. The PeriodInfo index constructor reads
			// PeriodCount and, for the after-end sentinel at index PeriodCount, looks up the last
			// entry through GetPeriod.
			_minPeriod = new PeriodInfo(this, -1);
			_maxPeriod = new PeriodInfo(this, PeriodCount);
		    // Groups entries by fiscal year into sorted id sets on first access, so the grouping
		    // reflects the entries present at that moment.
		    _periodsByYear = new Lazy<IDictionary<int, PeriodIds>>(() =>
                periodEntries.GroupBy(e => e.FiscYear).ToDictionary(kv => kv.Key, kv => new PeriodIds(kv)));
			var template = new StringTemplate(_replacer, true);
			template.SetToken("PeriodCalc", this, false);
			_replacer = template;
			// Names are keyed in lower case, so lookups ignore case, and two names differing only
			// in case make ToDictionary throw. A null list gives an empty dictionary.
			_functionExpressions = functionExpressions?.ToDictionary(f => f.Name.ToLowerInvariant(), f => f.Value)
                ?? new Dictionary<string, string>();
		}

	    /// <summary>
        /// Gets the requested function expression for the current period.
        /// </summary>
        public string this[string functionName]
        {
            get
            {
                // Each "[]" in the template becomes the id of the period containing the current
                // time.
                if (_functionExpressions.TryGetValue(functionName.ToLowerInvariant(), out var value))
                    return value.Replace("[]", CurrentPeriod.PeriodId);

                throw new SyntaxErrorException("Invalid period function " + functionName);
            }
        }

	    [IgnoreToken]
	    public int PeriodCount => _periodEntries?.Count ?? 0;

	    [IgnoreToken]
	    public int PeriodsInYear
	    {
	        get
	        {
	            // Computed once as the largest entry count of any fiscal year; -1 marks it as not
	            // yet computed.
	            if (_periodsInYear >= 0) return _periodsInYear;
                
                return _periodsInYear = _periodsByYear.Value.Max(kv => kv.Value.Count);
	        }
	    }

        public bool IsPeriodId(string periodId)
        {
            try
            {
                // Any exception, for example from a null id or a missing entries list, is reported
                // as false.
                return _periodEntries[periodId] != null;
            }
            catch
            {
                return false;
            }
        }

        [IgnoreToken]
        public bool IsPeriodColumn(string name)
        {
            return _periodEntries != null && Array.IndexOf(_periodEntries.MainColumns, name) >= 0;
        }

        [IgnoreToken]
        public string PeriodIndexColumn => _periodEntries.MainColumns[1];

        [IgnoreToken]
        public object GetValue(string expr)
        {
            // A '{' at index 2 or later marks text with embedded tokens and goes through Replace.
            // Otherwise, including a brace only at index 0 or 1, the whole string is evaluated as
            // one expression.
            return expr.IndexOf('{', 1) > 1 ? _replacer.Replace(expr) : ((StringTemplate)_replacer).GetValue(expr);
        }

		internal DateTime MonthStart(DateTime date)
		{
			return new DateTime(date.Year, date.Month, 1);
		}

		internal DateTime MonthEnd(DateTime date)
		{
			var start = MonthStart(date);
			var endOfMonth = start.AddMonths(1);
			// Two milliseconds before the next month's first day keeps the end inside the month,
			// e.g. the 31st at 23:59:59.998 for March.
			var endOfDay = endOfMonth.AddMilliseconds(-2);
			return endOfDay;
		}

		public DateTime GetDate(int year, int month, int day)
		{
			return new DateTime(year, month, day);
		}

		public DateTime GetDate(string date)
		{
			return DateTime.Parse(date, CultureInfo.InvariantCulture);
		}

        /// <summary>
        /// A DateTime is returned as is. A string has its single quotes stripped and is tried first
        /// as a period id, then as a four-digit year followed by a letter and a number, then as a
        /// plain date. Any other value, null included, yields the current time. returnMax picks the
        /// last instant of the span instead of its first.
        /// </summary>
        private DateTime GetDate(object o, bool returnMax)
		{
		    if (o is DateTime)
		    {
		        return (DateTime)o;
		    }

		    if (o is string expression)
			{
                expression = expression.Trim('\'');
				var pe = _periodEntries[expression];
				if (pe != null) return returnMax ? pe.EndDate : pe.StartDate;
				//year,quarter,month,week,day
				if (expression.Length > 5 &&
				    int.TryParse(expression.Substring(5), out int part))
				{
					// Reached only when the text from index 5 is an integer; the letter sits at
					// index 4, and non-numeric first four characters make Convert.ToInt32 throw.
					var year = Convert.ToInt32(expression.Substring(0, 4));
					DateTime date;
					switch (expression.ToLower().Substring(4, 1))
					{
						case "q":
							// Quarter 3 starts in month ((3-1)*3)+1 = 7, and its end is three
							// months later less 2 ms.
							date = new DateTime(year, ((part - 1)*3) + 1, 1);
							if (returnMax) return date.AddMonths(3).AddMilliseconds(-2);
							break;
						case "m":
							date = new DateTime(year, part, 1);
							if (returnMax) return date.AddMonths(1).AddMilliseconds(-2);
							break;
						case "w":
							date = new DateTime(year, 1, 1);
							// DayOfWeek counts Sunday as 0, so weeks run Sunday to Saturday. If 1
							// January is a Wednesday, week 1 starts on the Sunday before it, is
							// clamped to 1 January, and week 2 starts on the 5th.
							var day = (int)date.DayOfWeek;
							var first = date.AddDays(-day + ((part - 1) * 7));
							if (returnMax)
								return first.AddDays(7).AddMilliseconds(-2);
							else
								return first < date ? date : first;
						case "d":
							date = new DateTime(year, 1, 1).AddDays(part - 1);
							if (returnMax) return date.AddDays(1).AddMilliseconds(-2);
							break;
						default:
							// An unknown letter falls back to parsing the whole string as a date.
							return ParseDate(expression, returnMax);
					}
					return date;
				}
				return ParseDate(expression, returnMax);
			}
			return DateTime.Now;
		}

        private static DateTime ParseDate(string expression, bool returnMax)
        {
            // TryParse uses the current culture; an unparsable string becomes the far MinDate or
            // MaxDate bound, depending on returnMax.
            if (DateTime.TryParse(expression, out DateTime defdate)) return defdate;

            return returnMax ? PeriodEntry.MaxDate : PeriodEntry.MinDate;
        }

        public PeriodInfo CurrentPeriod => GetPeriod(DateTime.Now);

		public DateTime Now => DateTime.Now;

	    public PeriodInfo QuarterStart(object dateExpression) => 
            GetPeriod(dateExpression, false).QuarterStart;

	    public PeriodInfo QuarterEnd(object dateExpression) => 
            GetPeriod(dateExpression, true).QuarterEnd;

	    public DateTime YearStart(object dateExpression) =>
            new DateTime(GetDate(dateExpression, false).Year, 1, 1);

	    public PeriodInfo FiscYearStart(object dateExpression) =>
	        SearchInYear(dateExpression, ascending: false);

	    public DateTime YearEnd(object dateExpression) =>
            new DateTime((GetDate(dateExpression, true)).Year + 1, 1, 1).AddMilliseconds(-2);

	    public PeriodInfo FiscYearEnd(object dateExpression) =>
            SearchInYear(dateExpression, ascending: true);

	    private PeriodInfo SearchInYear(object dateExpression, bool ascending)
	    {
	        // The lookup uses returnMax equal to ascending, so an end search starts from the
	        // expression's last instant. The index moves inside the loop condition even when the
	        // fiscal year stops matching, so foundIndex, not index, holds the last matching entry.
	        var periodInfo = GetPeriod(dateExpression, ascending);
	        int index = periodInfo.Index;
	        int fiscalYear = periodInfo.FiscYear;
	        int foundIndex = index;
	        while (ascending ? 
	            (index < PeriodCount -1 && _periodEntries[index = index + 1].FiscYear == fiscalYear) : 
	            (index > 0 && _periodEntries[index = index - 1].FiscYear == fiscalYear))
	        {
	            foundIndex = index;
	        }

	        // A sentinel at index -1 with no matching neighbour keeps foundIndex at -1 and is
	        // returned unchanged.
	        return (foundIndex == -1) ? periodInfo : new PeriodInfo(this, _periodEntries[foundIndex]);
	    }

        public IInterval MonthToDate(object dateExpression) => 
            new DateRange(this, MonthStart(GetDate(dateExpression, false)), GetDate(dateExpression, true));

	    public IInterval YearToDate(object dateExpression) =>
            new DateRange(this, YearStart(GetDate(dateExpression, false)), GetDate(dateExpression, true));

	    /// <summary>
	    /// Both ends move back one fiscal year while keeping their period number, and the span is
	    /// built from their entry indexes.
	    /// </summary>
	    public IInterval LastYearToDate(object dateExpression) =>
	        new PeriodSpan(this, FiscYearStart(dateExpression).AddYears(-1).Index, GetPeriod(dateExpression, true).AddYears(-1).Index);

	    public IInterval FiscYearToDate(object dateExpression) => 
            new PeriodSpan(this, FiscYearStart(dateExpression).Index, GetPeriod(dateExpression, true).Index);

	    public IInterval WholeYear(object dateExpression) =>
            new DateRange(this, YearStart(dateExpression), YearEnd(dateExpression));

	    public IInterval FiscWholeYear(object dateExpression) => 
            new PeriodSpan(this, FiscYearStart(dateExpression).Index, FiscYearEnd(dateExpression).Index);

	    public IInterval GetRange(object dateExpression) => 
            new DateRange(this, GetDate(dateExpression, false), GetDate(dateExpression, true));

	    public string GetFunction(string functionName) => GetFunction(functionName, null);

	    public string GetFunction(string functionName, string value)
		{
		    if (!_functionExpressions.TryGetValue(functionName.ToLowerInvariant(), out var sql))
                throw new SyntaxErrorException("Invalid period function " + functionName);

            var pid = string.IsNullOrWhiteSpace(value) ? CurrentPeriod.PeriodId : GetPeriod(value).PeriodId;
            return sql.Replace("[]", pid);
		}

        public PeriodInfo GetPeriod(object dateExpression)
        {
            // The string "0" selects the first entry by index instead of being resolved as an id
            // or date.
            if ("0".Equals(dateExpression)) return GetPeriod(0, false);
            return GetPeriod(dateExpression, false);
        }

        private PeriodInfo GetPeriod(object dateExpression, bool returnMax)
        {
            if (dateExpression is string st)
            {
                var pe = _periodEntries[st];
                if (pe != null)
                    return new PeriodInfo(this, pe);
            }

            var date = GetDate(dateExpression, returnMax);
            return GetPeriod(date, returnMax);
        }

        public PeriodInfo GetPeriod(int index, bool returnMax)
	    {
            if (index >= 0 && index < PeriodCount)
                return new PeriodInfo(this, _periodEntries[index]);
            
            return returnMax ? _maxPeriod : _minPeriod;
	    }

        private PeriodInfo FindPeriod(DateTime date, int start, int length)
        {
            if (length < 1) return null;

            // A CompareDate result of -1 means the date lies before entry mid, so the left half is
            // searched. The right branch passes PeriodCount - mid as its length, which can run
            // past the end, where the guard above returns the last entry. A date after every entry
            // therefore resolves to the last one. A date before the first entry, or in a gap
            // between entries, yields null.
            var mid = start + (length / 2);
            if (mid >= PeriodCount)
                return new PeriodInfo(this, _periodEntries[PeriodCount - 1]);

            switch (_periodEntries[mid].CompareDate(date))
            {
                case -1: return FindPeriod(date, start, mid - start);
                case 1: return FindPeriod(date, mid + 1, PeriodCount - mid);
                default: return new PeriodInfo(this, _periodEntries[mid]);
            }
        }

        private PeriodInfo FindPeriod(int year, int periodInYear, int start, int length)
        {
            if (length < 1) return null;

            var mid = start + (length / 2);
            if (mid >= PeriodCount)
                return new PeriodInfo(this, _periodEntries[PeriodCount - 1]);

            // Same search keyed on fiscal year and period number, with the same overrun to the
            // last entry for keys beyond the end.
            switch (_periodEntries[mid].CompareYearPeriod(year, periodInYear))
            {
                case -1: return FindPeriod(year, periodInYear, start, mid - start);
                case 1: return FindPeriod(year, periodInYear, mid + 1, PeriodCount - mid);
                default: return new PeriodInfo(this, _periodEntries[mid]);
            }
        }

        public PeriodInfo GetPeriod(DateTime date, bool returnMax)
        {
            var found = FindPeriod(date, 0, PeriodCount);

            if (found != null)
                return found;

            // On a miss, a caller asking for the end of a range gets the after-end sentinel if the
            // date is not before the first entry's start; every other miss gets the before-start
            // sentinel.
            return returnMax && (date >= GetSafeDate(_periodEntries[0].StartDate)) ? _maxPeriod : _minPeriod;
        }

        internal static DateTime GetSafeDate(object val)
        {
            return ReferenceEquals(val, DBNull.Value) ? PeriodEntry.MinDate : (DateTime)val;
        }

        public PeriodInfo GetPeriod(int year, int periodInYear, bool returnMax)
        {
            // Period numbers start at 1, so zero or negative ones give the before-start sentinel
            // regardless of returnMax.
            if (periodInYear <= 0)
                return _minPeriod;

            var found = FindPeriod(year, periodInYear, 0, PeriodCount);

            if (found != null)
                return found;

            return returnMax ? _maxPeriod : _minPeriod;
        }

        public IDictionary<int, PeriodIds> PeriodsByYear => _periodsByYear.Value;
    }
}
