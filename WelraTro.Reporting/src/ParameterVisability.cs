namespace WelraTro.Reporting
{
	/// <summary>
	/// Defines the visability of the parameter to actual users at run time.
	/// </summary>
	public enum ParameterVisability
	{
		/// <summary>
		/// The parameter will show in the execute report GUI
		/// </summary>
		Visible = 0,

		/// <summary>
		/// The parameter will show in the execute report GUI. Appears sensitive
		/// </summary>
		Sensitive = 1,

		/// <summary>
		/// The parameter will not show in the execute report GUI
		/// </summary>
		Hidden = 2,

		/// <summary>
		/// Indicates that the parameter is a graphics selector - and will look and feel different in the GUI
		/// </summary>
		Graphics = 3,

		/// <summary>
		/// The parameter will show in the execute report GUI. Appears sensitive read only
		/// </summary>
		ReadOnly = 4,

	}
}
