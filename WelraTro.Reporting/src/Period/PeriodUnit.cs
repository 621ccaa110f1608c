namespace WelraTro.Reporting.Period
{
	/// <summary>
	/// The unit of specified period e.g. day, month, year.
	/// </summary>
	public enum PeriodUnit
	{
		/// <summary>
		/// No unit was specified. E.g. a time span.
		/// </summary>
		None,
		/// <summary>
		/// Minutes.
		/// </summary>
		Minute,
		/// <summary>
		/// Hours
		/// </summary>
		Hour,
		/// <summary>
		/// Days.
		/// </summary>
		Day,
		/// <summary>
		/// Weeks.
		/// </summary>
		Week,
		/// <summary>
		/// Months.
		/// </summary>
		Month,
		/// <summary>
		/// Quarters.
		/// </summary>
		Quarter,
		/// <summary>
		/// Years.
		/// </summary>
		Year
	}
}
