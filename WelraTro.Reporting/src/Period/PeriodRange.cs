using WelraTro.Toolkit;
using WelraTro.Toolkit.Linq;
using WelraTro.Toolkit.StringTemplate;

namespace WelraTro.Reporting.Period
{
	/// <summary>
	/// Specifies the range of possible period intervals.
	/// Great for selecting reporting periods. The minutes, hours and other time unit period 
	/// ranges are intentionally left out as these would not usually make sense to the user. 
	/// Simple and easy.
	/// </summary>
	public enum PeriodRange
	{
		/// <summary>
		/// The default value. Represents a custom date range.
		/// </summary>
		Custom = 0,
		/// <summary>
		/// today 00:00 - tomorrow - 00:00
		/// </summary>
		Today,
		/// <summary>
		/// Monday - Sunday
		/// </summary>
		[DisplayTerm("This Week")]
		ThisWeek,
		/// <summary>
		/// First day of the current month - last day of the current month
		/// </summary>
		[DisplayTerm("This Month")]
		ThisMonth,
		/// <summary>
		/// First day of the current quarter - last day of the current quarter
		/// </summary>
		[DisplayTerm("This Quarter")]
		ThisQuarter,
		/// <summary>
		/// January 1 - December 31
		/// </summary>
		[DisplayTerm("This Year")]
		ThisYear,
		/// <summary>
		/// Members from here on have no comments; values continue in sequence after ThisYear, so
		/// inserting a member shifts every later value.
		/// </summary>
		Tomorrow,
		[DisplayTerm("Next Week")]
		NextWeek,
		[DisplayTerm("Next Month")]
		NextMonth,
		[DisplayTerm("Next Quarter")]
		NextQuarter,
		[DisplayTerm("Next Year")]
		NextYear,
		Yesterday,
		[DisplayTerm("Last Week")]
		LastWeek,
		[DisplayTerm("Last Month")]
		LastMonth,
		[DisplayTerm("Last Quarter")]
		LastQuarter,
		[DisplayTerm("Last Year")]
		LastYear,
	}
}
