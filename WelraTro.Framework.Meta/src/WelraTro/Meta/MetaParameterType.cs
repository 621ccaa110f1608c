namespace WelraTro.Meta
{
	/// <summary>
	/// Enum for meta parameter types
	/// </summary>
	public enum MetaParameterType
	{
		/// <summary>
		/// Members are numbered 0, 1 and 2.
		/// </summary>
		DatePicker = 0,

		Edit,

		LookupEdit
	}
}
