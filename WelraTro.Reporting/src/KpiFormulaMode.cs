namespace WelraTro.Reporting
{
	/// <summary>
	/// The binding mode of a Kpi formula.
	/// </summary>
	public enum KpiFormulaMode
	{
		/// <summary>
		/// The binding mode is unknown.
		/// </summary>
		Unknown,

		/// <summary>
		/// The formula binds to expressions.
		/// </summary>
		Expressions,

		/// <summary>
		/// The formula binds to other Kpis
		/// </summary>
		Measures
	}

}
