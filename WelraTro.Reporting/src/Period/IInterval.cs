namespace WelraTro.Reporting.Period
{
	/// <summary>
	/// A reporting interval that can be rendered as quoted dates or period ids.
	/// </summary>
	public interface IInterval : IStartEnd
	{
		#region Properties

		/// <summary>
		/// Gets the dates expression of the period in the WelraTro format, e.g. 'YYYY MM DD':'YYYY MM DD'
		/// </summary>
		string Dates { get; }

		string Periods { get; }

		IInterval WholeYear { get; }

		#endregion

	}
}
