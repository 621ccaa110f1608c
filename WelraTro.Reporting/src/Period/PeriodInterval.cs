using System;
using WelraTro.Toolkit;

namespace WelraTro.Reporting.Period
{
	/// <summary>
	/// Holds a preset period, an interval or none at all
	/// </summary>
	public struct PeriodInterval
	{
		#region Fields

		private PeriodRange m_range;
		private DateTime m_startDate;
		private DateTime m_endDate;

		#endregion

		#region Constructors

		/// <summary>
		/// Explicit dates imply a Custom range.
		/// </summary>
		public PeriodInterval(DateTime start, DateTime end) : this(PeriodRange.Custom, start, end)
		{
		}

		/// <summary>
		/// Preset ranges ignore the stored dates, so MinValue placeholders are never read back.
		/// </summary>
		public PeriodInterval(PeriodRange range) : this(range, DateTime.MinValue, DateTime.MinValue)
		{
		}

		public PeriodInterval(PeriodRange range, DateTime start, DateTime end)
		{
			m_range = range;
			m_startDate = start;
			m_endDate = end;
		}

		#endregion

		#region Properties

		/// <summary>
		/// The selected period
		/// </summary>
		public PeriodRange Range
		{
			get { return m_range; }
			set { m_range = value; }
		}

		public DateTime StartDate
		{
			get
			{
				// Only Custom returns the stored dates; every other range is recalculated on each
				// read, so the result follows the current date and the setter has no visible
				// effect.
				if (m_range == PeriodRange.Custom) return m_startDate;

				PeriodCalculator calc = new PeriodCalculator();
				return calc.GetPeriod(m_range).StartDate;
			}
			set { m_startDate = value; }
		}

		public DateTime EndDate
		{
			get
			{
				if (m_range == PeriodRange.Custom) return m_endDate;

				PeriodCalculator calc = new PeriodCalculator();
				return calc.GetPeriod(m_range).EndDate;
			}
			set { m_endDate = value; }
		}

		#endregion

		#region Methods

		public override string ToString()
		{
			return ToString(false);
		}

		/// <summary>
		/// Get the Welratro date interval string. If showEnum is true the period enumerated value is included in the output string
		/// e.g. The date range 2005/01/01 to 2005/12 31 in the Welratro format 'YYYY MM DD':'YYYY MM DD'.
		/// If the showEnum is true and the range formatting is fixed the value returned would be '2005 00 00':'2005 99 99'
		/// </summary>
		/// <param name="showEnum">If true and the range parameter is not Custom then the enumerated value of the range
		/// is prefixed to the date interval. e.g. The range Month and dates 1.1.2006 - 31.1.2006 the prefixed value would equal
		/// the example '2006 01 99':'2006 02 00' with prefix Month - </param>
		/// <returns></returns>
		public string ToString(bool showEnum)
		{
			string enumPrefix = showEnum ? m_range.ToString() + " - " : "";
			// Keeps the first ten characters of each formatted date; the enum prefix, when
			// requested, goes in front of the quoted pair.
			return string.Format("{2}'{0}':'{1}'", TypeUtils.ToString(StartDate).Substring(0, 10),
					 TypeUtils.ToString(EndDate).Substring(0, 10), enumPrefix);
		}

		#endregion
	}
}
