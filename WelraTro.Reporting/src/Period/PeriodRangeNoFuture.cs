using WelraTro.Toolkit.Linq;
using WelraTro.Toolkit;
using WelraTro.Toolkit.StringTemplate;

namespace WelraTro.Reporting.Period
{
	/// <summary>
	/// Specifies the range of possible period intervals that do not include the future
	/// Great for selecting reporting periods. The minutes, hours and other time unit period
	/// ranges are intentionally left out as these would not usually make sense to the user.
	/// Simple and easy.
	/// </summary>
	public enum PeriodRangeNoFuture
	{
		/// <summary>
		/// The default value. Represents a custom date range.
		/// </summary>
		Custom = 0,
		/// <summary>
		/// today 00:00 - tomorrow - 00:00
		/// </summary>
		Today = 1,
		/// <summary>
		/// Monday - Sunday
		/// </summary>
		[DisplayTerm("This Week")]
		ThisWeek = 2,
		/// <summary>
		/// First day of the current month - last day of the current month
		/// </summary>
		[DisplayTerm("This Month")]
		ThisMonth = 3,
		/// <summary>
		/// First day of the current quarter - last day of the current quarter
		/// </summary>
		[DisplayTerm("This Quarter")]
		ThisQuarter = 4,
		/// <summary>
		/// January 1 - December 31
		/// </summary>
		[DisplayTerm("This Year")]
		ThisYear = 5,
		/// <summary>
		/// yesterday 00:00 - today - 00:00
		/// </summary>
		Yesterday = 11,
		/// <summary>
		/// Monday - Sunday
		/// </summary>
		[DisplayTerm("Last Week")]
		LastWeek = 12,
		/// <summary>
		/// First day of the previous month - last day of the previous month
		/// </summary>
		[DisplayTerm("Last Month")]
		LastMonth = 13,
		/// <summary>
		/// First day of the previous quarter - last day of the previous quarter
		/// </summary>
		[DisplayTerm("Last Quarter")]
		LastQuarter = 14,
		/// <summary>
		/// January 1 - December 31
		/// </summary>
		[DisplayTerm("Last Year")]
		LastYear = 15,
	}
}
